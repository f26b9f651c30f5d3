/*
 * Looks up a scene's UI objects by name once, at construction, and keeps them in one dictionary
 * per kind of control so that subclasses and callers can later fetch them by those same names.
 * Construction stops with an ArgumentException at the first name GameObject.Find cannot resolve,
 * and each getter afterwards throws for a name that was never registered. Showing and hiding
 * panels goes through this class, so panels carrying a UIManagedPanel get a back-reference to the
 * manager plus open and close callbacks. The single modalDisplayed flag is set by showModal and
 * cleared by any call to hide.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;


public abstract class BaseUIManager {

    /// <summary>
    /// Unlike every other lookup, the canvas is not checked in the constructor, so it can be null;
    /// show tests for that before activating it.
    /// </summary>
    protected GameObject canvas;

    /// <summary>
    /// Cleared by hide for whichever panel is closed, so hiding any panel while a modal is open
    /// also resets this flag.
    /// </summary>
    public bool modalDisplayed;

    // objects

    protected Dictionary<string, GameObject> panels = new Dictionary<string, GameObject>();

    protected Dictionary<string, GameObject> dynamicTxts = new Dictionary<string, GameObject>();

    protected Dictionary<string, GameObject> sliders = new Dictionary<string, GameObject>();

    protected Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();

    protected Dictionary<string, GameObject> dropDowns = new Dictionary<string, GameObject>();

    protected Dictionary<string, GameObject> toggles = new Dictionary<string, GameObject>();

    protected Dictionary<string, GameObject> inputFields = new Dictionary<string, GameObject>();

    protected Dictionary<string, GameObject> images = new Dictionary<string, GameObject>();

    protected BaseUIManager(string canvasName,
                            Dictionary<string, bool> panelNames,
                            string[] dynamicTxtNames,
                            string[] buttonNames,
                            string[] sliderNames,
                            string[] dropDownNames,
                            string[] toggleNames,
                            string[] inputFieldNames,
                            string[] imageNames) {

        // GameObject.Find only returns active objects, so every named object must be active in the
        // scene when the constructor runs.
        canvas = GameObject.Find(canvasName);

        foreach(string name in dynamicTxtNames) {
            GameObject txt = GameObject.Find(name);
            if (txt == null) {
                throw new ArgumentException("Can't find txt " + name);
            }
            // The indexer is used rather than Add, so a name listed twice just overwrites its
            // entry instead of throwing.
            dynamicTxts[name] = txt;
        }

        foreach(string name in buttonNames) {
            GameObject btn = GameObject.Find(name);
            if (btn == null) {
                throw new ArgumentException("Can't find button " + name);
            }
            buttons[name] = btn;
        }

        foreach(string name in sliderNames) {
            GameObject sldr = GameObject.Find(name);
            if (sldr == null) {
                throw new ArgumentException("Can't find slider " + name);
            }
            sliders[name] = sldr;
        }

        foreach(string name in dropDownNames) {
            GameObject dd = GameObject.Find(name);
            if (dd == null) {
                throw new ArgumentException("Can't find dropdown " + name);
            }
            dropDowns[name] = dd;
        }

        foreach(string name in toggleNames) {
            GameObject t = GameObject.Find(name);
            if (t == null) {
                throw new ArgumentException("Can't find toggle " + name);
            }
            toggles[name] = t;
        }

        foreach(string name in inputFieldNames) {
            GameObject f = GameObject.Find(name);
            if (f == null) {
                throw new ArgumentException("Can't find input field " + name);
            }
            inputFields[name] = f;
        }

        foreach(string name in imageNames) {
            GameObject img = GameObject.Find(name);
            if (img == null) {
                throw new ArgumentException("Can't find image " + name);
            }
            images[name] = img;
        }

        // Panels come last, after every other kind has been found, because this loop may
        // deactivate panels and Find would then miss anything beneath them; a panel nested under
        // one already hidden here would also fail.
        foreach(string name in panelNames.Keys) {
            GameObject panel = GameObject.Find(name);
            if (panel == null) {
                throw new ArgumentException("Can't find panel " + name);
            }
            if (panel.GetComponent<UIManagedPanel>()) {
                // The manager reference is handed over before the panel is possibly deactivated,
                // so the panel can call back even while hidden.
                panel.GetComponent<UIManagedPanel>().setManager(this);
            }
            // A true value means the panel starts hidden: for example, an entry with true is
            // found, registered, then deactivated, while false leaves it as the scene had it.
            if (panelNames[name]) {
                panel.SetActive(false);
            }
            panels[name] = panel;
        }

    }

    public GameObject getPanel(string panel) {
        // Unregistered names raise a plain Exception naming the key rather than the dictionary's
        // KeyNotFoundException.
        if (!panels.ContainsKey(panel)) {
            throw new Exception("Panel " + panel + " is not registered");
        }

        return panels[panel];
    }

    public GameObject getButton(string button) {
        if (!buttons.ContainsKey(button)) {
            throw new Exception("Button " + button + " is not registered");
        }

        return buttons[button];
    }

    // this is used in testing
    public void clickButton(string button) {
        // Sends a submit event to the button through the current EventSystem; a Button handles
        // submit by invoking its onClick listeners, so this runs the same code as a real click.
        var eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);

        var btn = getButton(button);
        UnityEngine.EventSystems.ExecuteEvents.Execute(btn, eventData, UnityEngine.EventSystems.ExecuteEvents.submitHandler);
    }

    public void addButtonListener(string button, UnityEngine.Events.UnityAction listener) {
        var btn = getButton(button);
        var hasToEnable = false;
        // Only activeSelf is checked, so a button hidden because a parent is inactive is left as
        // is; an inactive button is switched on just around AddListener and then returned to its
        // previous state.
        if (!btn.activeSelf) {
            btn.SetActive(true);
            hasToEnable = true;
        }
        btn.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(listener);
        if (hasToEnable) {
            btn.SetActive(false);
        }
    }

    public void setButtonText(string button, string text) {
        GameObject btn = getButton(button);
        // Writes to the first Text found on the button or its children; GetComponentInChildren
        // skips inactive children by default.
        btn.GetComponentInChildren<UnityEngine.UI.Text>().text = text;
    }

    public GameObject getSlider(string slider) {
        if (!sliders.ContainsKey(slider)) {
            // Logs every registered slider before failing, to show which names do exist.
            Logging.Log("sliders: " + ListExtensions.Dump(sliders.ToList()));
            throw new Exception("Slider " + slider + " is not registered");
        }

        return sliders[slider];
    }

    public float getSliderValue(string slider) {
        var sliderGO = getSlider(slider);
        // Reads the Slider component's current value; getDropdownValue and isToggleOn below follow
        // the same pattern for their components.
        return sliderGO.GetComponent<UnityEngine.UI.Slider>().value;
    }

    public GameObject getText(string text) {
        if (!dynamicTxts.ContainsKey(text)) {
            throw new Exception("Text " + text + " is not registered");
        }

        return dynamicTxts[text];
    }

    public GameObject getDropdown(string dropDown) {
        if (!dropDowns.ContainsKey(dropDown)) {
            throw new Exception("Dropdown " + dropDown + " is not registered");
        }

        return dropDowns[dropDown];
    }

    public int getDropdownValue(string dropDown) {
        return getDropdown(dropDown).GetComponent<UnityEngine.UI.Dropdown>().value;
    }

    public GameObject getToggle(string toggle) {
        if (!toggles.ContainsKey(toggle)) {
            throw new Exception("Toggle " + toggle + " is not registered");
        }

        return toggles[toggle];
    }

    public bool isToggleOn(string toggle) {
        return getToggle(toggle).GetComponent<UnityEngine.UI.Toggle>().isOn;
    }

    public GameObject getInputField(string inputField) {
        if (!inputFields.ContainsKey(inputField)) {
            throw new Exception("Input field " + inputField + " is not registered");
        }

        return inputFields[inputField];
    }

    public GameObject getImage(string image) {
        if (!images.ContainsKey(image)) {
            throw new Exception("Image " + image + " is not registered");
        }

        return images[image];
    }

    public void setImageSprite(string imageName, Sprite sprite) {
        var image = getImage(imageName);
        image.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
    }

    public void show(string panel) {
        // The canvas is activated first because a panel is only visible when its ancestors are
        // active too.
        if (canvas != null) {
            canvas.SetActive(true);
        }
        var p = getPanel(panel);
        p.SetActive(true);
        if (p.GetComponent<UIManagedPanel>()) {
            // onPanelOpen runs after activation, so the panel is already active when its callback
            // executes.
            p.GetComponent<UIManagedPanel>().onPanelOpen();
        }
    }

    public void showModal(string panel) {
        modalDisplayed = true;
        show(panel);
    }

    public void hide(string panelToClose) {
        var panel = getPanel(panelToClose);
        panel.SetActive(false);
        modalDisplayed = false;
        if (panel.GetComponent<UIManagedPanel>()) {
            // onPanelClose runs after the panel is deactivated and after the modal flag is
            // cleared.
            panel.GetComponent<UIManagedPanel>().onPanelClose();
        }
    }

    public bool isPanelActive(string panel) {
        // Uses activeSelf, so this reports true for a shown panel even if the canvas above it is
        // inactive.
        return getPanel(panel).activeSelf;
    }

    public void setText(string txtName, string newText) {
        GameObject text = getText(txtName);
        text.GetComponent<UnityEngine.UI.Text>().text = newText;
    }

    public void quitGame() {
        // Application.Quit has no effect when running inside the Unity editor.
        Application.Quit();
    }
}
