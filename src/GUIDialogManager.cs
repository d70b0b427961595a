/*
 * A modal dialog in three modes, chosen by which Create method runs: a yes/no question, an ok
 * message, or a quantity picker for stackable items, optionally with a total price. While the
 * dialog is focused, Update polls the confirm and cancel buttons for the current mode; in quantity
 * mode, the horizontal stick also moves the slider with the same growing repeat delay used by the
 * decoration grid. Answers go to the listener interface given to the Create method. Yes, no and ok
 * close the dialog every time, the quantity confirm closes it only when the listener's onYes
 * returns true, and cancel closes it only when a listener is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class GUIDialogManager : BaseGUIManager
{
    public interface IDialogForStockable
    {
        bool onYes(int count);
        void onCancel();
    }

    public interface OkListener
    {
        void onOk();
    }

    public interface YesNoListener
    {
        void onYes();
        void onNo();
    }

    public enum Type
    {
        YesNo,
        Stockable,
        Ok
    }

    /// <summary>
    /// Decides which buttons Update checks.
    /// </summary>
    Type type;
    public bool isInMove;
    public int stepHolding;

    /// <summary>
    /// Set by OnValueSliderChanged; the buy confirm checks it when prices are shown.
    /// </summary>
    public bool hasEnoughMoney;
    public int countCashNeeded;

    public TextMeshProUGUI messageTxt;
    public GameObject goStockable;

    [Header("Stockable")]
    public bool wantShowMoney = false;
    public int stockablePriceForItem;
    public Image itemImg;
    public TextMeshProUGUI txtStockableActualCount;
    public Slider stockableSlider;
    public TextMeshProUGUI txtStockableMoney;
    public GameObject goStockableMoney;
    IDialogForStockable onStockableListener;

    [Header("YesNo")]
    YesNoListener onYesNoListener;

    [Header("Ok")]
    OkListener onOkListener;

    [Header("HelpPosition")]
    public HelpPosition helpPosition;

    public void OnValueSliderChanged()
    {
        // The slider value is truncated to int and multiplied by the unit price: 3 items at 40
        // cost 120, and the total turns red when cash is below it.
        countCashNeeded = (int)stockableSlider.value * stockablePriceForItem;
        hasEnoughMoney = Character.Instance.cash >= countCashNeeded;
        txtStockableActualCount.text = "x " + stockableSlider.value;
        txtStockableMoney.text = "= " + (hasEnoughMoney == true ? countCashNeeded.ToString() : SpriteDatabase.GetRedText(countCashNeeded.ToString()));
    }

    /// <summary>
    /// Without enough money, confirm shows a notification and the dialog stays open.
    /// </summary>
    void OnClickStockable_WantBuy()
    {
        if(hasEnoughMoney)
        {
            clickYesStockable();
        }
        else
        {
            BigNotificationManager.ShowText("BigNotif_NotEnoughMoney", StringsManager.Get("BigNotif_NotEnoughMoney"));
        }
    }

    void Update()
    {
        BaseUpdate();
        if (isFocused)
        {
            if (type == Type.Stockable)
            {
                if (wantShowMoney == false)
                {
                    // Without prices the confirm skips the money check and goes straight to the
                    // listener.
                    if (KeyManager.GetButtonDown("GUIDialogConfirm", string.Empty, clickYesStockable))
                    {
                        clickYesStockable();
                    }
                }
                else
                {
                    if (KeyManager.GetButtonDown("GUIDialogConfirm", string.Empty, OnClickStockable_WantBuy))
                    {
                        OnClickStockable_WantBuy();
                    }
                }
                if (KeyManager.GetButtonDown("GUIDialogCancel", string.Empty, clickCancelStockable))
                {
                    clickCancelStockable();
                }

                // The stick changes the slider by one step per move, held back by the same delay
                // as in the decoration grid.
                if (isInMove)
                    return;

                float axisX = KeyManager.GetMultipleAxis("GUIScrollListHorizontal", XboxController.XInput2.Controlers.Number.First);

                if ((Mathf.Abs(axisX) < GUIManager.MovingSensitivity))
                {
                    stepHolding = 0;
                    return;
                }

                if (axisX < -GUIManager.MovingSensitivity)
                {
                    ChooseLower();
                }
                else if (axisX > GUIManager.MovingSensitivity)
                {
                    ChooseHigher();
                }
                return;
               
            }
            else if (type == Type.YesNo)
            {
                if (KeyManager.GetButtonDown("GUIDialogConfirm", string.Empty, clickYes))
                {
                    clickYes();
                }

                if (KeyManager.GetButtonDown("GUIDialogCancel", "No", clickNo))
                {
                    clickNo();
                }
            }
            else // Type.Ok
            {
                if (KeyManager.GetButtonDown("GUIDialogConfirm", "Ok", clickOk))
                {
                    clickOk();
                }
            }
        }
    }

    public void ChooseLower()
    {
        // Clamped to the slider range, so pressing left at 1 stays at 1.
        stockableSlider.value = Mathf.Clamp(stockableSlider.value - 1, stockableSlider.minValue, stockableSlider.maxValue);
        OnValueSliderChanged();
        stepHolding++;
        float waitTime = Mathf.Pow(GUIManager.DefaultMoveDelay, stepHolding);
        if (waitTime > Time.deltaTime)
            StartCoroutine(WaitForDelay(waitTime));
    }

    public void ChooseHigher()
    {
        stockableSlider.value = Mathf.Clamp(stockableSlider.value + 1, stockableSlider.minValue, stockableSlider.maxValue);
        OnValueSliderChanged();
        stepHolding++;
        float waitTime = Mathf.Pow(GUIManager.DefaultMoveDelay, stepHolding);
        if (waitTime > Time.deltaTime)
            StartCoroutine(WaitForDelay(waitTime));
    }

    private IEnumerator WaitForDelay(float waitTime)
    {
        isInMove = true;
        yield return new WaitForSeconds(waitTime);
        isInMove = false;
    }

    private void OnDisable()
    {
        isInMove = false;
    }

    /// <summary>
    /// Sets up quantity mode: the slider runs from 1 to the item's stock and starts at the maximum
    /// when no price is shown, or at 1 when buying. The unit price comes from
    /// Character.GetPriceOfItem with the modifier, and the message text is hidden in this mode.
    /// </summary>
    public void CreateStockable(string text, BaseItem item, IDialogForStockable stockableDial, bool _wantShowMoney, float priceModificator)
    {
        Init();
        wantShowMoney = _wantShowMoney;
        type = Type.Stockable;
        onStockableListener = stockableDial;
        itemImg.sprite = item.icon;
        stockableSlider.gameObject.SetActive(item.isStockable);
        stockableSlider.maxValue = (float)item.actualStockCount;
        stockableSlider.minValue = 1f;

        if (wantShowMoney == false)
            stockableSlider.value = stockableSlider.maxValue;
        else
            stockableSlider.value = 1;

        if (wantShowMoney == true)
        {
            stockablePriceForItem = Character.GetPriceOfItem(item.price, priceModificator);
        }
        else
        {
            stockablePriceForItem = 0;
        }

        goStockableMoney.SetActive(wantShowMoney);
        // Fills the count and total labels for the starting value.
        OnValueSliderChanged();

        goStockable.SetActive(true);
        messageTxt.gameObject.SetActive(false);
    }

    public void clickYesStockable()
    {
        // The listener's return value decides whether the dialog closes, so a refused amount keeps
        // it open.
        if (onStockableListener != null && onStockableListener.onYes((int)stockableSlider.value))
        {
            WantCloseGUI();
        }
    }

    public void clickCancelStockable()
    {
        // With no listener, cancel does nothing and the dialog stays open.
        if (onStockableListener != null)
        {
            onStockableListener.onCancel();
            WantCloseGUI();
        }
    }

    public void CreateYesNo(string text, YesNoListener yesNoListener)
    {
        goStockable.SetActive(false);
        messageTxt.text = text;
        type = Type.YesNo;
        onYesNoListener = yesNoListener;
        messageTxt.gameObject.SetActive(true);

        // Init runs after the mode and listener are set.
        Init();
    }

    public void clickYes()
    {
        if(onYesNoListener != null)
        {
            onYesNoListener.onYes();
        }

        WantCloseGUI();
    }

    public void clickNo()
    {
        if (onYesNoListener != null)
        {
            onYesNoListener.onNo();
        }

        WantCloseGUI();
    }

    public override void CloseGUI()
    {
        // Notifies the GUI manager that the dialog is gone, then runs the shared close;
        // PermanentCloseGUI goes through this same path.
        GUIManager.CloseDialog();
        BaseCloseGUI();
    }

    public override void PermanentCloseGUI()
    {
        CloseGUI();
    }
    

    public void CreateOk(string text, OkListener _okListener)
    {
        // Init is called both before and after the mode and text are set.
        Init();
        type = Type.Ok;
        onOkListener = _okListener;
        messageTxt.text = text;
        messageTxt.gameObject.SetActive(true);
        goStockable.SetActive(false);
        Init();
    }

    public void clickOk()
    {
        if (onOkListener != null)
        {
            onOkListener.onOk();
        }

        WantCloseGUI();
    }

    public override HelpPosition GetHelpPosition()
    {
        return helpPosition;
    }
}
