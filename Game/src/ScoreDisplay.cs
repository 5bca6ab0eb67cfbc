/*
 * Shows a score as a row of rolling digit textures, each scrolled vertically through a strip in
 * steps of one tenth of its UV height. While the gameplay screen is current it follows
 * GameManager.GameScore and spins to each new value; on other screens it shows UserData.HighScore
 * and jumps straight to changes. Each screen change resubscribes the handlers for that mode, and a
 * finished spin snaps to the exact game score.
 */
using UnityEngine;

public class ScoreDisplay : MonoBehaviour
{
	private struct DigitData
	{
		private int position;

		private UITexture texture;

		private float initialValue;

		private float currentValue;

		private float targetValue;

		/// <summary>
		/// position is the digit's power of ten, taken from its array index, so digits[0] is the
		/// units digit.
		/// </summary>
		public DigitData(int position, UITexture texture)
		{
			this.initialValue = 0f;
			this.currentValue = 0f;
			this.targetValue = 0f;
			this.position = position;
			this.texture = texture;
		}

		public void InitializeSpin(int targetNumber)
		{
			// Starts from the current, possibly mid-spin, value; higher digits travel fewer
			// counts, e.g. 4567→4789 moves position 2 from 45 to 47.
			this.initialValue = this.currentValue;
			this.targetValue = GetValueFromNumber(targetNumber);
		}

		public void Update(float factor)
		{
			this.currentValue = this.initialValue + (this.targetValue - this.initialValue) * factor;
			ApplyCurrentValue();
		}

		public void SetNumber(int number)
		{
			this.currentValue = GetValueFromNumber(number);
			this.targetValue = this.currentValue;
			ApplyCurrentValue();
		}

		/// <summary>
		/// Counts in units of this digit's place: 4567 at position 2 gives 45, whose last digit 5
		/// is the one shown.
		/// </summary>
		private int GetValueFromNumber(int number)
		{
			return (int)((float)number / Mathf.Pow(10f, position));
		}

		private void ApplyCurrentValue()
		{
			Rect uvRect = this.texture.uvRect;
			// Value modulo 10 times one UV cell: 45 → 5 → y 0.5; fractional values between steps
			// show the strip mid-roll.
			uvRect.y = 0.1f * (this.currentValue % 10f);
			this.texture.uvRect = uvRect;
		}
	}

	private const float uvCell = 0.1f;

	[SerializeField]
	private float spinTime;

	[SerializeField]
	private AnimationCurve spinCurve;

	[SerializeField]
	private UITexture[] digits;

	[SerializeField]
	private float delayBetweenDigits = 0.1f;

	private float timeAnimating;

	private DigitData[] digitData;

	private bool isAnimating;

	private bool useStagger = true;

	private void Awake()
	{
		this.digitData = new DigitData[this.digits.Length];
		for (int i = 0; i < this.digitData.Length; i++)
		{
			this.digitData[i] = new DigitData(i, this.digits[i]);
		}
	}

	private void OnEnable()
	{
		ScreenChangedHandler(ScreenManager.CurrentScreen);
		ScreenManager.ScreenChanged += ScreenChangedHandler;
	}

	private void Update()
	{
		if (this.isAnimating)
		{
			this.timeAnimating += Time.deltaTime;
			float factor = 1f;
			for (int i = 0; i < this.digits.Length; i++)
			{
				// Digit i starts delayBetweenDigits × i later, so with 0.1 the hundreds digit lags
				// the units by 0.2 s.
				float staggeredTime = this.timeAnimating - (float)i * this.delayBetweenDigits;
				factor = this.spinCurve.Evaluate(((!this.useStagger) ? this.timeAnimating : staggeredTime) / this.spinTime);
				this.digitData[i].Update(factor);
			}
			// After the loop factor holds the last digit's value; that digit is the most delayed,
			// so its reaching 1 ends the spin.
			if (factor >= 1f)
			{
				GameManager.SoundManager.PlaySound("ScoreBoardSlotStop", 1f);
				SetScore(GameManager.GameScore);
				this.isAnimating = false;
			}
		}
	}

	private void OnDisable()
	{
		ScreenManager.ScreenChanged -= ScreenChangedHandler;
		UserData.HighScoreChanged -= HighScoreChangedHandler;
		GameManager.GameScoreUpdated -= GameScoreUpdatedHandler;
		UserData.ProfileChanged -= ProfileChangedHandler;
	}

	private void StartListeningForHighScoreChanges()
	{
		// Removing every handler first keeps repeated screen changes from stacking duplicate
		// subscriptions.
		GameManager.GameScoreUpdated -= GameScoreUpdatedHandler;
		UserData.HighScoreChanged -= HighScoreChangedHandler;
		UserData.ProfileChanged -= ProfileChangedHandler;
		SetScore(UserData.HighScore);
		UserData.HighScoreChanged += HighScoreChangedHandler;
		UserData.ProfileChanged += ProfileChangedHandler;
	}

	private void StartListeningForGameScoreChanges()
	{
		UserData.HighScoreChanged -= HighScoreChangedHandler;
		GameManager.GameScoreUpdated -= GameScoreUpdatedHandler;
		UserData.ProfileChanged -= ProfileChangedHandler;
		SetScore(0);
		GameManager.GameScoreUpdated += GameScoreUpdatedHandler;
	}

	private void SetScore(int score)
	{
		for (int i = 0; i < this.digits.Length; i++)
		{
			this.digitData[i].SetNumber(score);
		}
		this.isAnimating = false;
	}

	private void ScreenChangedHandler(GameScreenType newScreen)
	{
		if (newScreen == GameScreenType.Gameplay)
		{
			StartListeningForGameScoreChanges();
		}
		else
		{
			StartListeningForHighScoreChanges();
		}
	}

	private void HighScoreChangedHandler(int highScore)
	{
		SetScore(highScore);
	}

	private void GameScoreUpdatedHandler()
	{
		// A score arriving mid-spin turns off the stagger, so all digits move together toward the
		// new target.
		this.useStagger = !this.isAnimating;
		// Starts at −deltaTime so the next Update's increment brings the clock to 0.
		this.timeAnimating = 0f - Time.deltaTime;
		this.isAnimating = true;
		for (int i = 0; i < this.digitData.Length; i++)
		{
			this.digitData[i].InitializeSpin(GameManager.GameScore);
		}
	}

	private void ProfileChangedHandler()
	{
		SetScore(UserData.HighScore);
	}
}
