/*
 * Button handlers for a settings screen: they store the chosen game mode through UserManagement,
 * show or hide panels, open web pages, and quit on Escape.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectGameMode : MonoBehaviour {
	public GameObject SettingPanel;
	public Toggle SingleMode;
	public Toggle MultiMode;
	public GameObject HelpPanel;

	public void setMode() {
		// SingleMode is checked first, so it wins if both toggles are on; with neither on, the
		// stored mode stays unchanged.
		if (SingleMode.isOn == true) {
			UserManagement.GetInstance ().setGameMode (Constants.EMode.ONEBOT);
		} else if (MultiMode.isOn == true) {
			UserManagement.GetInstance ().setGameMode (Constants.EMode.THREEBOT);
		}
	}

	public void closePanel() {
		SettingPanel.SetActive (false);
	}

	public void openHelp() {
		HelpPanel.SetActive (true);
	}

	public void closeHelp() {
		HelpPanel.SetActive (false);
	}

	public void GoShare() {
		Application.OpenURL ("http://www.priterel.example/");
	}

	public void GoFacebook() {
		Application.OpenURL ("https://www.facebook.com/priterel/");
	}

	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}

}
