/// <summary>
/// Tutorial steps in the order GameLogic.ProgressTutorialPhase walks through them.
/// </summary>
public enum TutorialPhase
{
	Beginning,
	Welcome,
	EnterNode,
	HackEasyNode,
	HackedNode,
	BuyHack,
	BuyVirus,
	ExitNode,
	InstallVirus,
	EnterTargetNode,
	CaptureTargetNode,
	End
}
