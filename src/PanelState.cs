using UnityEngine;

/// <summary>State for a given panel. This will contain any attributes and methods relevant to that panel</summary>
public class PanelState : MonoBehaviour {
	/// <summary>
	/// Null until setContext is called; the panel methods below use it without a check.
	/// </summary>
	protected Context context;
	
	/// <param name="context">The context that this panel belongs to</param>
	public void setContext(Context context) {
		this.context = context;
	}
}
