/*
 * Builds the single-player level select (the object carries the tag "LevelPackUI"). LoadButtons
 * makes one LevelPackButton per pack and one LevelButton per level of the current pack, replacing
 * any built before. Clicking an unlocked pack lists its levels and slides the menu to them;
 * clicking an unlocked level makes it the current level, leaves multiplayer mode and loads the
 * play scene. Start loads the buttons too, for a return from the play scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelPackUIController : MonoBehaviour {

	public MenuController mc;
	public GameObject levelPackButton; //prefab
	public GameObject levelButton; //prefab
	public RectTransform packContent;
	public RectTransform levelContent;

	List<GameObject> packButtons = new List<GameObject>();
	List<GameObject> levelButtons = new List<GameObject>();

	void Start () {
		LoadButtons();
	}

	public void LoadButtons()
	{
		foreach (GameObject b in packButtons)
		{
			Destroy(b);
		}
		packButtons.Clear();

		foreach (LevelPack pack in LevelController.GetLevelPacks())
		{
			GameObject obj = Instantiate(levelPackButton);
			obj.transform.SetParent(packContent);
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			LevelPackButton button = obj.GetComponent<LevelPackButton>();
			button.SetName(pack.name);
			button.SetPack(pack);
			AddPackListener(obj.GetComponent<Button>(), pack);
			packButtons.Add(obj);
		}

		LoadLevelButtons(LevelController.GetPack(LevelController.currLevelPackNum));
	}

	void AddPackListener(Button b, LevelPack pack)
	{
		b.onClick.AddListener(() => PackClick(pack));
	}

	void AddLevelListener(Button b, LevelPack pack, Level level)
	{
		b.onClick.AddListener(() => LevelClick(pack, level));
	}

	void LoadLevelButtons(LevelPack pack)
	{
		foreach (GameObject b in levelButtons)
		{
			Destroy(b);
		}
		levelButtons.Clear();

		foreach (Level level in pack.levels)
		{
			GameObject obj = Instantiate(levelButton);
			obj.transform.SetParent(levelContent);
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			LevelButton button = obj.GetComponent<LevelButton>();
			button.SetName(level.theme);
			button.SetLevel(level);
			AddLevelListener(obj.GetComponent<Button>(), pack, level);
			levelButtons.Add(obj);
		}
	}

	void PackClick(LevelPack pack)
	{
		if (!pack.unlocked)
			return;

		UISoundManager.GetInstance().playWoosh();
		LoadLevelButtons(pack);
		mc.SlideRight();
	}

	void LevelClick(LevelPack pack, Level level)
	{
		if (!level.unlocked)
			return;

		UISoundManager.GetInstance().playClick();
		LevelController.currLevelPackNum = pack.packNum;
		LevelController.currLevelNum = level.levelNum;
		GameManager.isMultiplayer = false;
		GameManager.fromPlayScene = false;
		SceneManager.LoadScene("PlayScene");
	}
}
