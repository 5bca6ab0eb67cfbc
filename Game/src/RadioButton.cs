/*
 * Forwards its click to the group root, which uses the exposed UIButton to mark this button as
 * selected.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class RadioButton : MonoBehaviour
{
    [SerializeField] private UIButton uiButton;
    [SerializeField] private RadioButtonRoot root;

    public UIButton UIButton { get { return uiButton; } }

    public void OnClick()
    {
        root.RadioButtonClicked(this);
    }
}
