/*
 * Status bar for the player: each frame it shows the grade, HP as a bar and as text, money, and
 * the Aim's bullet count. When money changes, it shows the signed change for 2 seconds. isChange
 * and nowMoney together ensure that only one change popup runs at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStateUi : MonoBehaviour
{
    private PlayerController playerController;
    private Text Grade;
    private Slider hpSlider;
    private Text hpText;
    private Text moneyText;
    private Text changeMoneyText;
    /// <summary>
    /// Money as of the last shown change; each popup's amount is measured from it.
    /// </summary>
    private int nowMoney;
    private Text bulletCount;
    private Aim aim;

    private bool isChange;




    void Start()
    {
        GameObject player = GameObject.FindWithTag("Player");
        playerController = player.GetComponent<PlayerController>();

        Grade = transform.Find("Grade").GetComponent<Text>();

        Transform lifebar=transform.Find("Lifebar");
        hpSlider = lifebar.Find("HPSlider").GetComponent<Slider>();
        hpText = lifebar.Find("HPText").GetComponent<Text>();

        Transform money = transform.Find("Money");
        moneyText = money.Find("Number").GetComponent<Text>();
        changeMoneyText = money.Find("ChangeNumber").GetComponent<Text>();

        bulletCount = transform.Find("BulletCount").GetComponent<Text>();
        aim = player.transform.Find("Arm").GetComponent<Aim>();

        // Starting from the current money means no popup appears at load.
        nowMoney = playerController.money;
    }

    // Update is called once per frame
    void Update()
    {
        Grade.text = "等级" + playerController.grade.ToString();

        // Bar fill is HP over maxHp; for example, 6 of 12 gives 0.5.
        hpSlider.value = playerController.HP / playerController.maxHp;
        hpText.text = playerController.HP.ToString()+"/"+playerController.maxHp.ToString();

        moneyText.text = playerController.money.ToString();

        bulletCount.text = "子弹数；" + aim.GetBulletCount().ToString();

        // Changes during a running popup are held back: if money goes from 100 to 130 and then to
        // 150 within 2 s, the next popup after this one ends shows +20.
        if (!isChange && nowMoney != playerController.money)
        {
            isChange = true;

            // The coroutine runs up to its first wait right here, so it reads the old nowMoney
            // before the next line updates it: going from 100 to 130 shows +30.
            StartCoroutine(ChangeMoneyShow());

            nowMoney = playerController.money;
        }
        else { 
            StopCoroutine(ChangeMoneyShow());
        }
    }

    IEnumerator ChangeMoneyShow()
    {
        // Equal amounts never reach here, because the popup starts only on a difference.
        if (playerController.money > nowMoney) changeMoneyText.text = "+";
        else changeMoneyText.text = "-";
        changeMoneyText.text += Mathf.Abs(playerController.money - nowMoney).ToString();
        yield return new WaitForSeconds(2);
        isChange = false;
        changeMoneyText.text = null;
    }
}
