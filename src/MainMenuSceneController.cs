/*
 * Runs the main menu. Start fills a horizontal list of saved-game cards, adding bundled example
 * saves on first launch. Starting a game plays a transition and then begins a scene load with
 * activation held back. Update fills a progress bar and releases activation when the bar is full.
 * SaveLoadController.FileToLoad carries the chosen save into the next scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class MainMenuSceneController : MonoBehaviour
{
	public MainMenuAudioController AudioController;
	public MainMenuPopupController PopupController;

	public Camera cam;

	public Animator anim;
	public ProgressBar loader;
	public GameObject SavedGamesContainer;
	public GameObject SavedGameInstance;
	public GameObject NoSavedGamesText;

	public Canvas RaycastBlocker;

	private float timeSinceStart = 0;

	/// <summary>
	/// Stays null until LoadAsyncAfterTime starts a load, so only one load is ever begun.
	/// </summary>
	private AsyncOperation operation;
	private float progress;

	public StringSelector QualitySelector;

	void Start()
	{
		progress = 0;
		// A fresh menu starts with no pending save; LoadGame sets it again.
		SaveLoadController.FileToLoad = null;
		if (!Directory.Exists (SaveFile.SavedGamesPath))
			Directory.CreateDirectory (SaveFile.SavedGamesPath);
		// PlayerPrefs returns 0 for a missing key, so this holds only until the flag below is
		// stored.
		int firstLaunch = PlayerPrefs.GetInt ("firstLaunch");
		if (firstLaunch == 0)
		{
			// Loading example save scenes.
			Object[] saveFiles = Resources.LoadAll("Saves", typeof(TextAsset));
			foreach (Object o in saveFiles)
				File.WriteAllBytes(SaveFile.SavedGamesPath + o.name + ".gs3d", ((TextAsset)o).bytes);

			Object[] saveScreenshots = Resources.LoadAll("Saves", typeof(Texture2D));
			foreach (Object o in saveScreenshots)
				File.WriteAllBytes(SaveFile.SavedGamesPath + o.name + ".png", ((Texture2D)o).EncodeToPNG());
			PlayerPrefs.SetInt ("firstLaunch", 1);
		}
		StartCoroutine ("LoadGameInstances");
	}

	void Update()
	{
		// Blocks input for the first half second, then turns the blocker off.
		if (timeSinceStart > 0.5f && RaycastBlocker.gameObject.activeSelf)
			RaycastBlocker.gameObject.SetActive (false);
		timeSinceStart += Time.deltaTime;
		if (operation != null)
		{
			// The bar advances only once the current animator state has fully played.
			if (anim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1)
			{
				// At 0.01 per frame, the bar reaches 1.1 after about 110 frames, and then the held
				// scene may activate.
				progress += 0.01f;
				loader.SetProgress (progress);
				if (progress >= 1.1f)
					operation.allowSceneActivation = true;
			}
		}
	}

	public void OpenFacebook()
	{
		Application.OpenURL ("https://www.facebook.com/example.developer");
	}

	public void MainMenuToLoadGame()
	{
		UnsetAllBoolsInAnimator ();
		anim.SetBool("Load Game Button Pressed", true);
		anim.Play ("Main Menu -> Load Game");
	}

	public void LoadGameToMainMenu()
	{
		UnsetAllBoolsInAnimator ();
		anim.SetBool("Load Game Back Button Pressed", true);
		anim.Play ("Load Game -> Main Menu");
	}

	public void LoadGameToLoadingScreen()
	{
		UnsetAllBoolsInAnimator ();
		anim.SetBool("Load Game Load Button Pressed", true);
		anim.Play ("Load Game -> Loading");
	}

	/// <summary>
	/// Clears all four transition flags so only the one set next drives the animator.
	/// </summary>
	private void UnsetAllBoolsInAnimator()
	{
		anim.SetBool("Load Game Back Button Pressed", false);
		anim.SetBool("Load Game Load Button Pressed", false);
		anim.SetBool("Load Game Button Pressed", false);
		anim.SetBool("New Game Button Pressed", false);
	}

	public void NewGame()
	{
		UnsetAllBoolsInAnimator ();
		anim.SetBool("New Game Button Pressed", true);
		anim.Play ("Main Menu -> Loading");
		// Wait in seconds before loading starts; this loads scene 1, and Tutorial loads scene 2.
		float length = 2.6f;
		StartCoroutine(LoadAsyncAfterTime(length, 1));
	}

	public void Tutorial()
	{
		UnsetAllBoolsInAnimator ();
		anim.SetBool("New Game Button Pressed", true);
		anim.Play ("Main Menu -> Loading");
		float length = 2.6f;
		StartCoroutine(LoadAsyncAfterTime(length, 2));
	}

	public void LoadGame(string file)
	{
		LoadGameToLoadingScreen ();
		float length = 2.6f;
		SaveLoadController.FileToLoad = file;
		StartCoroutine(LoadAsyncAfterTime(length, 1));
	}

	public void Exit()
	{
		Application.Quit ();
	}

	public void DeleteSavedGame(string file)
	{
		// Each file is deleted only if present, so a missing screenshot is skipped.
		if (File.Exists (file))
			File.Delete (file);
		if (File.Exists (file + " - screenshot.png"))
			File.Delete (file + " - screenshot.png");
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in SavedGamesContainer.transform)
			children.Add (child.gameObject);
		foreach (GameObject child in children)
		{
			// Children are collected first and unparented before Destroy, so the container is
			// empty right away while Destroy waits for frame end. A loaded screenshot goes too.
			Sprite screenshot = child.GetComponent<SavedGameInstance> ().ScreenshotImage.sprite;
			if (screenshot != null)
			{
				Destroy (screenshot.texture);
				Destroy (screenshot);
			}
			child.transform.SetParent (null);
			Destroy (child);
		}
		RectTransform containerTransform = SavedGamesContainer.GetComponent<RectTransform> ();
		// A zero width makes LoadGameInstance apply its 40-unit start margin again while
		// rebuilding.
		containerTransform.sizeDelta = new Vector2 (0f, containerTransform.sizeDelta.y);
		containerTransform.anchoredPosition = new Vector2 (0f, 0f);
		StartCoroutine ("LoadGameInstances");
	}

	public void LoadGameInstances ()
	{
		string savePath = Application.persistentDataPath + "/saves";
		string[] files = System.IO.Directory.GetFiles(savePath, "*.gs3d");

		// Only save files count when deciding whether to show the empty text.
		NoSavedGamesText.SetActive (files.Length == 0);

		foreach (string s in files)
		{
			if (Path.GetExtension (s) != ".gs3d")
				continue;
			LoadGameInstance (s);
		}
	}

	void LoadGameInstance(string fileName)
	{
		SaveFile save = SaveFile.Deserialize(File.ReadAllBytes(fileName));
		GameObject newInstance = Instantiate (this.SavedGameInstance);
		RectTransform instanceTransform = newInstance.GetComponent<RectTransform> ();
		float padding = 30;
		RectTransform containerTransform = SavedGamesContainer.GetComponent<RectTransform> ();
		// An empty container gets a 40-unit margin, and each card adds its width plus 30. With
		// 200-wide cards, the width is 270 after one card and 500 after two.
		if (containerTransform.sizeDelta.x == 0f)
			containerTransform.sizeDelta = new Vector2 (40f, containerTransform.sizeDelta.y);
		containerTransform.sizeDelta = new Vector2 (containerTransform.sizeDelta.x + instanceTransform.sizeDelta.x + padding, containerTransform.sizeDelta.y);
		SavedGameInstance savedGameInstance = newInstance.GetComponent<SavedGameInstance> ();
		savedGameInstance.FileName = fileName;
		// Hours print in 12-hour form with an AM or PM suffix, e.g. 02:05 PM.
		savedGameInstance.DateTimeText.text = save.TimeCreated.Day + "/" + save.TimeCreated.Month + "/" + save.TimeCreated.Year + " " + save.TimeCreated.ToString ("hh") + ":" + (save.TimeCreated.Minute < 10 ? "0" : string.Empty) + save.TimeCreated.Minute + " " + (save.TimeCreated.Hour >= 12 ? "PM" : "AM");
		savedGameInstance.ObjectCountText.text = "Objects: " + save.Objects.Count;
		savedGameInstance.SceneController = this;
		savedGameInstance.SaveNameText.text = save.Name;
		string screenshotPath = fileName + " - screenshot.png";
		if (File.Exists (screenshotPath))
		{
			// LoadImage replaces this size and format with the PNG's own, and the sprite rect
			// reads the size back afterwards.
			Texture2D texture = new Texture2D (SaveFile.ScreenshotWidth, SaveFile.ScreenshotHeight, TextureFormat.Alpha8, false);
			texture.LoadImage (File.ReadAllBytes (screenshotPath));
			savedGameInstance.ScreenshotImage.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			savedGameInstance.ScreenshotImage.color = new Color (1f, 1f, 1f, 1f);
		}
		// This is taken before parenting, so childCount counts only earlier cards. With 200-wide
		// cards, the first card sits at 30 and the second at 260.
		float instanceOffset = SavedGamesContainer.transform.childCount * (instanceTransform.sizeDelta.x + padding) + padding;
		newInstance.transform.SetParent (SavedGamesContainer.transform);
		// SetParent keeps world values by default, so scale, rotation and position are reset to
		// fit the card inside the container.
		instanceTransform.localScale = Vector3.one;
		instanceTransform.localRotation = Quaternion.Euler (Vector3.zero);
		instanceTransform.anchoredPosition3D = Vector3.zero;
		instanceTransform.anchoredPosition = new Vector2 (instanceOffset, instanceTransform.anchoredPosition.y);
	}

	public IEnumerator LoadAsyncAfterTime(float length, int sceneID)
	{
		yield return new WaitForSeconds (length);
		if (operation == null)
		{
			operation = Application.LoadLevelAsync (sceneID);
			// Held until Update raises the bar to 1.1.
			operation.allowSceneActivation = false;
		}
	}
}
