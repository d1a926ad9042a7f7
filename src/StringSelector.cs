using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row in the drop-down; clicking selects its text and closes the list.
/// </summary>
public class StringSelection : MonoBehaviour {
    public StringSelector Selector;
    public Text SelectionText;
    public Image SelectionBackground;

    public void OnPointerClick() {
        // Selects by text, so with duplicate options the last match wins.
        Selector.SetOption(SelectionText.text);
        Selector.HideOptions();
    }
}

public class StringSelector : MonoBehaviour {
    public string[] Options;
    public string DefaultOption;
    // Selected at start over DefaultOption when set; SettingsController sets it to the stored
    // quality level.
    public int DefaultOptionIndex = -1;
    public int DisplayNumber;
    public GameObject SelectionPrefab;

    public ScrollRect OptionsScrollRect;
    public RectTransform OptionsContainer;

    public Text SelectedOptionText;

    // Invoked with the index the user picks in the list, not when code selects an option.
    public OnValueChanged OnValueChanged;

    private StringSelection[] selections;
    // index of the selection whose option is loaded
    private int current;
    private bool active;

    // Use this for initialization
    void Start() {
        // Without options nothing is built, and later SetOption calls would fail on the null
        // array.
        if (Options == null) {
            return;
        }
        UpdateOptions();
        for(int i=0; i<Options.Length; ++i) {
            // Every match is applied in turn, so the last duplicate of DefaultOption is selected;
            // with no match, current stays 0.
            if(DefaultOption == Options[i]) {
                SetOption(i);
            }
        }
        if(DefaultOptionIndex >= 0) {
            SetOption(DefaultOptionIndex);
        }
        // Rebuilding discards the highlight set by SetOption above, so it is set again.
        UpdateOptions();
        SetOption(current);
    }
    /// <summary>
    /// Rebuilds every row from Options and resizes the container to the rows' total height.
    /// </summary>
    public void UpdateOptions() {
        // Destroy options
        if(selections != null) {
            foreach(StringSelection selection in selections) {
                Destroy(selection.gameObject);
            }
        }
        // Create options
        selections = new StringSelection[Options.Length];
        // Height is reset to 0, then each row's height is added below.
        OptionsContainer.sizeDelta = new Vector2(OptionsContainer.sizeDelta.x, 0);
        for(int i=0; i<Options.Length; ++i) {
            // Create the object
            selections[i] = Instantiate(SelectionPrefab).GetComponent<StringSelection>();
            // Make sure it's not null
            if(selections[i] == null) {
                // A prefab without StringSelection leaves a null slot, which SetOption would later
                // dereference.
                continue;
            }
            // Set the object in UI space
            selections[i].transform.SetParent(OptionsContainer.transform);
            // Properly scale the instantiated object
            RectTransform rect = selections[i].GetComponent<RectTransform>();
            rect.localScale = Vector3.one;
            rect.localRotation = Quaternion.Euler(Vector3.zero);
            rect.offsetMin = new Vector3(0,rect.offsetMin.y);
            rect.offsetMax = new Vector3(0,rect.offsetMax.y);
            rect.anchoredPosition3D = Vector3.zero;
            // Rows are spaced a fixed 30 units apart, e.g. the third row sits at y = -60.
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -i * 30);
            // Set up the object
            selections[i].SelectionText.text = Options[i];
            selections[i].Selector = this;
            // Update the overall size of the container
            OptionsContainer.sizeDelta = new Vector2(OptionsContainer.sizeDelta.x, OptionsContainer.sizeDelta.y + rect.sizeDelta.y);
        }
    }
    public void DisplayOptions() {
        OptionsScrollRect.gameObject.SetActive(true);
    }
    public void HideOptions() {
        OptionsScrollRect.gameObject.SetActive(false);
    }

    public string GetSelection() {
        return Options[current];
    }
    public void SetOption(string option) {
        for (int i = 0; i < Options.Length; ++i) {
            if (option == Options[i]) {
                SetOption(i);
                OnValueChanged.Invoke(i);
            }
        }
    }
    public void SetSelectedItemNoListeners(int index) {
        // Before Start there are no rows yet; Start then selects DefaultOptionIndex.
        if(selections == null) {
            return;
        }
        SetOption(index);
    }
    public void SetOption(int index) {
        // Out-of-range indexes are clamped; an empty Options array would still fail reading
        // Options[0].
        if(index >= Options.Length) {
            index = Options.Length - 1;
        }
        if(index < 0) {
            index = 0;
        }
        current = index;
        SelectedOptionText.text = Options[current];
        for(int i=0; i<selections.Length; ++i) {
            if(i == current) {
                selections[i].SelectionBackground.gameObject.SetActive(true);
            }
            else {
                selections[i].SelectionBackground.gameObject.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update() {
    }

    public void OnPointerClick() {
        DisplayOptions();
    }
}
