/*
 * Holds an integer edited through a text field and plus/minus buttons, showing int.MaxValue as
 * "Ridiculous" and 0 as "?". A button press steps the value once, then Update repeats the step
 * while the button is held, with the step growing tenfold as the repeats go on when
 * AllowQuickUpdates is set. SetValue fires the increase or decrease events and refreshes the text.
 * Typed text is read by UpdateValue and clamped to MinValue..MaxValue by CorrectValue; SetValue
 * itself does not clamp.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class IntSelector : MonoBehaviour {
    private const float TimeBeforeQuickUpdates = 0.5f;
    private const float TimeBetweenUpdates = 0.1f;

    // The minimum/maximum/initial/current values
    public int MinValue;
    public int MaxValue;
    public int InitialValue;
    private int value;
    // Whether to allow fast incrementing/decrementing
    public bool AllowQuickUpdates;
    // Event to invoke when the value changes
    public OnValueChanged onValueIncreased;
    public OnValueChanged onValueDecreased;
    // A text object to display the value
    public InputField NumberDisplay;

    public int GetValue() {
        return value;
    }
    /// <summary>
    /// The bounds are stored, but the current value is not clamped against them here.
    /// </summary>
    public void SetValues(int min, int max, int current) {
        MinValue = min;
        MaxValue = max;
        SetValueWithoutInvokingListeners(current);
    }
    public void SetValueWithoutInvokingListeners(int value) {
        SetValue(value,false);
    }
    /// <summary>
    /// Reads the typed text into value without clamping or firing events; unparsable or
    /// out-of-range text other than the two special strings becomes 0.
    /// </summary>
    public void UpdateValue() {
        int temp = 0;
        try {
			temp = int.Parse(NumberDisplay.text);
		} catch(System.FormatException e) {
            if(NumberDisplay.text == "Ridiculous") {
                temp = int.MaxValue;
            }
            if(NumberDisplay.text == "?") {
                temp = 0;
            }
        } catch(System.OverflowException e) {
        }
        value = temp;
    }
    public void SetValue(int value) {
        SetValue(value, true);
    }
    /// <summary>
    /// The stored value is compared before it is overwritten, so an unchanged value fires neither
    /// event; the display uses the same two special texts that UpdateValue reads back.
    /// </summary>
    public void SetValue(int value, bool invokeListeners) {
        if(invokeListeners) {
            if(this.value < value) {
                onValueIncreased.Invoke(value);
            } else if(this.value > value) {
                onValueDecreased.Invoke(value);
            }
        }
        if(value == int.MaxValue) {
            NumberDisplay.text = "Ridiculous";
        }
        else if(value == 0) {
            NumberDisplay.text = "?";
        }
        else {
            NumberDisplay.text = "" + value;
        }
        this.value = value;
    }
    /// <summary>
    /// Clamps to MinValue..MaxValue and rewrites the text, but fires no event.
    /// </summary>
    public void CorrectValue() {
        if(value>MaxValue) {
            value = MaxValue;
        }
        else if(value<MinValue) {
            value = MinValue;
        }
        if(value == int.MaxValue) {
            NumberDisplay.text = "Ridiculous";
        }
        else if(value == 0) {
            NumberDisplay.text = "?";
        }
        else {
            NumberDisplay.text = "" + value;
        }
    }
    public void IncrementValue() {
        SetValue(value+1);
    }
    public void DecrementValue() {
        SetValue(value-1);
    }

    bool plusPressed;
    bool minusPressed;
    float timeSinceLastUpdate;
    int incrementPower;
    int incrementCounter;
    int incrementAmount;
    public void OnPlusPress() {
        minusPressed = false;
        plusPressed = true;
        // Starting below zero makes the first repeat wait TimeBeforeQuickUpdates plus
        // TimeBetweenUpdates, about 0.6 s, after this single step.
        timeSinceLastUpdate = -TimeBeforeQuickUpdates;
        // Seeding the counter with the last digit makes the first growth land on a round number:
        // from 37 this press gives 38, repeats give 39 and 40, then the counter reaches 10 and the
        // next step is 10, giving 50.
        incrementCounter = value % 10;
        incrementPower = 0;
        incrementAmount = Mathf.RoundToInt(Mathf.Pow(10,incrementPower));
        SetValue(value + 1);
    }
    public void OnPlusRelease() {
        plusPressed = false;
    }
    public void OnMinusPress() {
        // Clearing the other flag keeps Update stepping in one direction only.
        plusPressed = false;
        minusPressed = true;
        timeSinceLastUpdate = -TimeBeforeQuickUpdates;
        incrementCounter = value % 10;
        incrementPower = 0;
        incrementAmount = Mathf.RoundToInt(Mathf.Pow(10, incrementPower));
        SetValue(value - 1);
    }
    public void OnMinusRelease() {
        minusPressed = false;
    }

    // Use this for initialization
    void Start() {
        // Replaces any assigned field with the first InputField on this object or its children.
        NumberDisplay = gameObject.GetComponentInChildren<InputField>();
        SetValueWithoutInvokingListeners(InitialValue);
    }

    // Update is called once per frame
    void Update() {
        if(plusPressed || minusPressed) {
            // The frame that steps adds no time, so repeats come about every TimeBetweenUpdates
            // plus one frame.
            if(timeSinceLastUpdate >= TimeBetweenUpdates) {
                timeSinceLastUpdate = 0;
                ++incrementCounter;
                // Without AllowQuickUpdates the counter still rises, but the step stays 1.
                if(AllowQuickUpdates && incrementCounter>=10) {
                    // Resetting to 1 rather than 0 means each power after the first is used for
                    // nine steps before it grows.
                    incrementCounter = 1;
                    ++incrementPower;
                    incrementAmount = Mathf.RoundToInt(Mathf.Pow(10, incrementPower));
                }
                if (plusPressed) {
                    SetValue(value + incrementAmount);
                }
                else if(minusPressed) {
                    SetValue(value - incrementAmount);
                }
            }
            else {
                timeSinceLastUpdate+= Time.deltaTime;
            }
        }
    }
}
/// <summary>
/// Serializable so the int event can be wired up in the Unity inspector.
/// </summary>
[System.Serializable]
public class OnValueChanged : UnityEvent<int> {
}
