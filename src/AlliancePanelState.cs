/*
 * Runs the alliance panel for the current player. showPanel refreshes the rows and then shows the
 * panel. Each row's button calls changeAllianceState, which flips only the current player's side
 * of that pairing and refreshes again. refreshAlliances walks player slots 1 to 4 and builds each
 * row from two one-sided flags, so an alliance counts as agreed only when both players list each
 * other. Hiding unused rows and attaching button listeners happen on the first refresh only,
 * guarded by initDone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


public class AlliancePanelState : PanelState
{
    /// <summary>
    /// False until refreshAlliances first finishes; later refreshes then skip re-hiding rows and
    /// re-adding listeners, so each button keeps exactly one listener.
    /// </summary>
    bool initDone;

    public void showPanel()
    {
        refreshAlliances();

        context.uiManager.show("AlliancePanel");
    }

    public void changeAllianceState(int pNum)
    {
        var player = context.playerManager.getCurrentPlayer();
        var otherPlayer = context.playerManager.getPlayerByNumber(pNum);

        // Only the current player's ally list changes here, so adding someone shows as a request
        // until they add the current player back.
        var playerIsAlly = player.isAllyOf(otherPlayer);

        if (playerIsAlly)
        {
            Logging.Log("Removing " + otherPlayer.name + " as an ally");
            player.removeAlly(otherPlayer);
        }
        else
        {
            Logging.Log("Adding " + otherPlayer.name + " as an ally");
            player.addAlly(otherPlayer);
        }

        refreshAlliances();        
    }

    private void refreshAlliances()
    {
        var player = context.playerManager.getCurrentPlayer();

        var mayAddMoreAllies = true;
        // The cap is two fewer than the player count, e.g. with 4 players it is reached once the
        // current player lists 2 allies.
        if (player.allies.Count == GameConf.instance.playerCount() - 2)
            mayAddMoreAllies = false;

        // Slots are fixed at 1 to 4; a slot with no player comes back null and its row is hidden.
        for (int pNum = 1; pNum <= 4; pNum++)
        {
            var otherP = context.playerManager.getPlayerByNumber(pNum);

            if (otherP == null || otherP == player)
            {
                // Rows are hidden only on the first call; later calls just skip them.
                if (!initDone)
                {
                    context.uiManager.getText("P" + pNum + "AllLabelTxt").SetActive(false);
                    context.uiManager.getText("P" + pNum + "AllianceTxt").SetActive(false);
                    context.uiManager.getText("P" + pNum + "AllianceSummaryTxt").SetActive(false);
                    context.uiManager.getButton("P" + pNum + "AllianceBtn").SetActive(false);
                }
               
                continue;
            }
            context.uiManager.setText("P" + pNum + "AllLabelTxt", otherP.colouredName());

            var playerIsAlly = player.isAllyOf(otherP);
            var otherPlayerIsAlly = otherP.isAllyOf(player);

            var currentStatusString = string.Empty;
            var actionPromptString = string.Empty;
            // The four combinations of who lists whom map to request sent, request received,
            // agreed, or none.
            if (playerIsAlly && !otherPlayerIsAlly)
            {
                currentStatusString = "Alliance Request Sent";
                actionPromptString = "Cancel Request";
            }
            else if (!playerIsAlly && otherPlayerIsAlly)
            {
                currentStatusString = "Requests Alliance";
                actionPromptString = "Accept Request";
            }
            else if (playerIsAlly && otherPlayerIsAlly)
            {
                currentStatusString = "Alliance Agreed";
                actionPromptString = "Cancel Alliance";
            }
            else
            {
                currentStatusString = "No Alliance";
                actionPromptString = "Request Alliance";
            }

            var allowAlliance = true;
            // At the cap only rows that would add an ally are disabled, e.g. "Accept Request" is
            // greyed out while "Cancel Alliance" stays usable.
            if (!playerIsAlly && !mayAddMoreAllies)
                allowAlliance = false;


            context.uiManager.setText("P" +  pNum + "AllianceTxt", currentStatusString);
            context.uiManager.setButtonText("P" + pNum + "AllianceBtn", actionPromptString);
            context.uiManager.getButton("P" + pNum + "AllianceBtn").GetComponent<Button>().interactable = allowAlliance;

            var allNames = otherP.allies.Select(p => p.colouredName()).ToArray();

            var allyString = otherP.colouredName() + " is allied with: " + (allNames.Length == 0 ? "No one" : string.Join(", ", allNames));

            context.uiManager.setText("P" + pNum + "AllianceSummaryTxt", allyString);

            if (!initDone)
            {
                // A per-iteration copy is needed because a for-loop variable is shared across
                // iterations; capturing pNum directly would make every button see its final value,
                // 5.
                var pNumF = pNum;
                context.uiManager.addButtonListener("P" + pNum + "AllianceBtn", () => changeAllianceState(pNumF));

            }
        }

        initDone = true;
    }

    public void closePanel()
    {
        context.uiManager.hide("AlliancePanel");
    }
}
