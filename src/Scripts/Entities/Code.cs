/*
 * Drives the redeem-code panel. Enabling it pushes it onto the Android back stack, initializes
 * CodeStats and clears the input and message. Continue normalizes the typed text and passes it to
 * CodeStats.Redeem. Failure and Success show a localized line from the "codeerrors" table in their
 * own colors. Closing goes through Back, which notifies UIController and destroys the panel.
 * Outside clicks are ignored for half a second after opening.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using System.Collections.Generic;



public class Code : Interface
{
    public InputField field;
    public Text message;
    public Color text1;
    public Color text2;
    public Color text3;


    public static Code instance;
    /// <summary>
    /// The starting value of 1 is replaced by 0.5 when Suscribe runs on enable. Update then counts
    /// it down by frame time.
    /// </summary>
    private float closeCooldown = 1f;

    #region Basic
    public override void Suscribe()
    {
        BackStackAndroid.Stack(this);

        base.Suscribe();

        closeCooldown = 0.5f;
    }

    public override void Back()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);

        UIController.instance.ClosedMenu();

        base.Back();

        Destroy(gameObject);
    }

    public void Update()
    {
        if(closeCooldown > 0)
        {
            closeCooldown -= Time.deltaTime;
        }
    }

    public void CloseOutside()
    {
        if(closeCooldown <= 0)
        {
            Back();
        }
    }

    #endregion




    void OnEnable()
    {
        Suscribe();

        instance = this;

        CodeStats.Initialize();

        // When the fields are not assigned, looks them up by the child names "InputField" and
        // "message".
        if (field == null)
        {
            field = transform.Find("InputField").GetComponent<InputField>();
            message = transform.Find("message").GetComponent<Text>();

            CodeStats.Initialize();
        }

        field.text = string.Empty;
        message.text = string.Empty;
        message.color = text1;
    }
    public void Failure(int _error)
    {
        if (message != null)
        {
            // The error number selects the entry in the codeerrors table; Success always uses
            // entry 3.
            message.text = Localization.GetText("codeerrors", _error, false, false); 
            message.color = text2;
        }
    }
    public void Success(bool _hasPopup)
    {
        if (message != null)
        {
            message.text = Localization.GetText("codeerrors", 3, false, false);
            message.color = text3;
        }

        // When the code brings a popup, this panel and the surrounding menu both close.
        if (_hasPopup)
        {
            Close();
            MenuController.instance.CloseMenu();
        }
    }
    public void Close()
    {
        Back();
    }
    public void Continue()
    {
        MelvovexAudio.WEvent("button", 0, 1, 1);

        string _code = field.text;
        //Trim
        _code = _code.Trim();
        // Trimmed and upper-cased, so " ab12 " is redeemed as "AB12".
        _code = _code.ToUpper();

        CodeStats.Redeem(_code);
    }
    public void BackButton()
    {
        Close();
    }


}
