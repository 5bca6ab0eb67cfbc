/*
 * Keeps a submit button enabled only while the NGUI input holds text. When OnSubmit runs on
 * non-empty text, it disables the button and raises InputSubmitted with that text.
 */
using System;
using UnityEngine;

public class InputHelper : MonoBehaviour
{

  [SerializeField]
  private UIButton disableWhenEmpty;
  [SerializeField]
  private UIInput input;

  public event Action<string> InputSubmitted;

  void Awake()
  {
    // Remove existing on submit event if there is one.
    EventDelegate.Remove(input.onSubmit, OnSubmit);
    // Add On change event
    OnInputChanged();
    // Called once first so the button matches the starting text before any change event arrives.
    EventDelegate.Add(input.onChange, OnInputChanged);
  }

  void OnDisable()
  {
    input.value = string.Empty;
  }

  public void OnSubmit()
  {
    string inputVal = input.value;

    if (!string.IsNullOrEmpty(inputVal))
    {
      // Re-enabled only when the input text changes again.
      SetButtonState(false);

      if (InputSubmitted != null)
      {
        InputSubmitted(inputVal);
      }
    }
  }

  private void SetButtonState(bool enabled)
  {
    if (disableWhenEmpty != null)
    {
      disableWhenEmpty.isEnabled = enabled;
    }
  }

  private void OnInputChanged()
  {
    SetButtonState(!string.IsNullOrEmpty(input.value));
  }
}
