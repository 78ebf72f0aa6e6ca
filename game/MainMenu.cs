using UnityEngine;

/// <summary>
/// Start menu: pointing at an option and pressing Forward starts the tutorial or a time trial.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public tk2dTextMesh Description;
	public tk2dTextMesh TimeTrialDescription;
	
	public GameObject TutorialOption;
	public GameObject TimeTrialOption;
	
	private GameLogic logic;
	
	void Start ()
	{
		logic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
	}
	
	void Update ()
	{
		if (Input.GetButtonDown("Forward"))
		{
			RaycastHit hit;
			if (Physics.Raycast(new Ray(logic.player.pointer.transform.position, logic.player.pointer.transform.forward), out hit))
			{
				if (hit.collider.gameObject == TutorialOption)
				{
					// Either option starts a new run, whose clock starts from 0 when its level appears.
					logic.timer.time = 0;
					logic.timer.running = false;
					logic.LoadTutorial();
				}
				else if (hit.collider.gameObject == TimeTrialOption)
				{
					// A finished run leaves difficulty at 3, so a new run starts again at 1.
					logic.difficulty = 1;
					logic.timer.time = 0;
					logic.timer.running = false;
					logic.LoadTimeTrial();
				}
			}
		}
	}
	
	public void LoadMainMenu ()
	{
		gameObject.SetActive(true);
	}
	
	public void CloseMainMenu ()
	{
		gameObject.SetActive(false);
	}
}
