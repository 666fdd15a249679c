/*
 * Shows the stamina cost of the battle step named by its id field, then passes the click limiter,
 * id and cost to the solo control button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoloBattleStepController : MonoBehaviourCustom
{
    public int id;

    public GameObject StaminaBase;
    public Text StaminaText;
    public LimitingDistanceClick ldc;

    private void Start()
    {
        int stamina = CacheManager.BattleStepDifficultyMasterData[((int)Singleton<Solo.SoloData>.Instance.Difficulty).ToString()][id.ToString()].stamina;
        StaminaBase.SetActive(true);
        StaminaText.text = stamina.ToString();

        Singleton<Solo.SoloData>.Instance.ctrlButton.CtrlBattleButton(ldc, id, stamina);
	}
}
