/*
 * Shows a two-button confirmation popup. ShowPopup activates the object, copies the form's message
 * and button labels into the Text fields, and rewires both buttons so that each runs its optional
 * callback and then hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupConfirmMessage : MonoBehaviour
{
    [SerializeField]
    private Text txtMessage;
    [SerializeField]
    private Text txtCancel;
    [SerializeField]
    private Text txtOk;
    [SerializeField]
    private Button btnCancel;
    [SerializeField]
    private Button btnOk;

    private PopupConfirmForm popupForm;
    public void ShowPopup(PopupConfirmForm form)
    {
        gameObject.SetActive(true);
        popupForm = form;
        txtMessage.text = popupForm.message;
        txtCancel.text = popupForm.btnCancel;
        txtOk.text = popupForm.btnOk;

        // Clears listeners added by an earlier ShowPopup so that a click does not also fire the
        // previous form's callbacks.
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(delegate
        {
            // Callbacks are optional, so a null action just closes the popup.
            if (popupForm.onCancel != null)
            {
                popupForm.onCancel();
            }
            ClosePopup();
        });

        btnOk.onClick.RemoveAllListeners();
        btnOk.onClick.AddListener(delegate
        {
            if(popupForm.onConfirm != null)
            {
                popupForm.onConfirm();
            }
            ClosePopup();
        });
    }

    private void ClosePopup()
    {
        gameObject.SetActive(false);
    }

    public class PopupConfirmForm
    {
        public string message;
        public string btnCancel;
        public string btnOk;
        public UnityAction onConfirm;
        public UnityAction onCancel;
    }
}
