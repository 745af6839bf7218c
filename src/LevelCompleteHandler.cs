using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// The level-complete popup: the bonus earned in the level and the time it took.
/// </summary>
public class LevelCompleteHandler : MonoBehaviour
{
    public Text bonusText;
    public Text timeText;

    /// <summary>The time shows as mm:ss, like the level timer. Example: 75 gives "01:15".</summary>
    public void InitializeLevelCompleteUI(int bonus, int timeTaken)
    {
        bonusText.text = bonus.ToString();
        timeText.text = (timeTaken / 60).ToString("00") + ":" + (timeTaken % 60).ToString("00");
    }
}
