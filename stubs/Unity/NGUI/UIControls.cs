// Stand-in for NGUI's controls (UIButton, UIButtonScale, UIPlaySound, UIKeyBinding, UIProgressBar, UISlider, UIToggle, UIInput): values and change events.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
}

public class UIButtonScale : MonoBehaviour
{
}

public class UIPlaySound : MonoBehaviour
{
}

public class UIKeyBinding : MonoBehaviour
{
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;
}

public class UISlider : UIProgressBar
{
}

public class UIToggle : MonoBehaviour
{
}

public class UIInput : MonoBehaviour
{
}
