using System;
using UnityEngine;

/// <summary>A UI panel that is managed by the UI Manager</summary>
public class UIManagedPanel : MonoBehaviour {
	protected BaseUIManager uiManager;
	/// <summary>
	/// Run by onPanelClose; subclasses that override it have to call the base version to keep this.
	/// </summary>
	public Action onClose;
	
	/// <summary>Set the UI manager that is controlling this panel</summary>
	public void setManager(BaseUIManager uiManager) {
		// Set by the manager; subclasses check for null in Start because this may never be called.
		this.uiManager = uiManager;
	}
	
	/// <summary>Called when the panel is first opened</summary>
	public virtual void onPanelOpen() {
		
	}
	
	/// <summary>Called when the panel is closed</summary>
	public virtual void onPanelClose() {
		if(onClose != null) {
			onClose();
		}
	}
}
