/*
 * Shows one ticket field's number and, when an amount is given, that amount followed by the
 * localized currency text in capitals; winnCircle marks a winning field.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GUIDraretroRentierTicketField : MonoBehaviour {
    public TextMeshProUGUI txtNumber;
    public TextMeshProUGUI txtMoney;
    public Image winnCircle;
    
    /// <summary>
    /// A money value of -1 means no amount: the winning-number fields are called this way, which
    /// leaves their money text and circle untouched.
    /// </summary>
    public void SetField(int number, int money = -1) {
        txtNumber.text = number.ToString();
        if(money != -1) {
            txtMoney.text = money.ToString() + StringsManager.Get("GUICrowns").ToUpper();
            this.SetWinner(false);
        }
    }

    internal void SetWinner(bool _isWinner) {
        this.winnCircle.gameObject.SetActive(_isWinner);
    }
}
