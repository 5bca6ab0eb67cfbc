/*
 * Marks one child RadioButton as selected by disabling its UIButton and enabling all the others.
 * The initial selection is applied in Awake and again on each enable while resetOnEnable is set.
 */
using UnityEngine;

public class RadioButtonRoot : MonoBehaviour
{
    [SerializeField] private RadioButton initiallySelected;

    private RadioButton[] buttons;

    [SerializeField] bool resetOnEnable = true;

	void Awake ()
    {
        // Passing true includes inactive children, so buttons hidden at Awake still join the
        // group.
        buttons = GetComponentsInChildren<RadioButton>(true);
        RadioButtonClicked(initiallySelected);
	}

    void OnEnable()
    {
        if (resetOnEnable)
        {
            RadioButtonClicked(initiallySelected);
        }
    }

    public void RadioButtonClicked(RadioButton button)
    {
        foreach (RadioButton b in buttons)
        {
            // A button that is not in the group leaves every button enabled.
            b.UIButton.isEnabled = (b != button);
        }
    }
}
