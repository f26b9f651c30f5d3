using UnityEngine;

/// <summary>Encapsulates state for the town panel</summary>
public class TownPanelState : PanelState {
	private TownBehaviour selectedTown;
	
	/// <param name="town">The town that is being shown in the panel</param>
	public void setTown(TownBehaviour town) {
		selectedTown = town;
		updateTownDetails();
	}
	
	/// <summary>Update the display details of the current town</summary>
	private void updateTownDetails() {
		context.uiManager.setText("TownNameTxt", selectedTown.townInfo.name);
		context.uiManager.setText("TownInfoPopulationTxt", selectedTown.townInfo.population.ToString());
		string ownerName;
		// A town with no owner is shown as neutral.
		if(selectedTown.owner != null) {
			ownerName = selectedTown.owner.name;
		} else {
			ownerName = "Neutral";
		}
		context.uiManager.setText("TownInfoOwnerTxt", ownerName);
		// Recruiting details are shown only to the current player, and a neutral town never
		// matches.
		if(selectedTown.owner == context.playerManager.getCurrentPlayer()) {
			context.uiManager.getPanel("RecruitmentPanel").SetActive(true);
			context.uiManager.setText("TownInfoRecruitingTxt", selectedTown.townInfo.recruiting);
			context.uiManager.setText("TownInfoHeldForTxt", selectedTown.townInfo.heldFor + " Turns");	
		} else {
			context.uiManager.getPanel("RecruitmentPanel").SetActive(false);
		}
	}
}
