// Stand-in for the tk2dTextMesh script of a third-party 2D toolkit: a text that is shown once
// committed. Nothing is drawn; a host prints the shown text.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	string shown = "";

	/// <summary>Makes the current text the one shown.</summary>
	public void Commit()
	{
		shown = text;
	}

	public string shownText { get { return shown; } }
}
