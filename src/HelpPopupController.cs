/*
 * Shows a help list. On its first Start it creates one cell per help item in the master data, and
 * Show and Close toggle the popup and run the stored callback.
 */
using Model;
using System;
using UnityEngine;
using UnityEngine.UI;

public class HelpPopupController : MonoBehaviour
{
    [SerializeField] Transform content;
    [SerializeField] GameObject helpCellPrefab;
    Action _closeCallback;

    void Start()
    {
        var um = ModelManager.GetData<UserModel>();
        var md = ModelManager.GetData<MasterData>();
        foreach(var data in md.HelpItems)
        {
            var go = Instantiate(helpCellPrefab);
            var cell = go.GetComponent<HelpCell>();
            // Text keys are built from the item id; for example, id 3 reads help_title_3 and
            // help_body_3.
            cell.SetData(um.GetText(string.Format("help_title_{0}", data.Id)),
                um.GetText(string.Format("help_body_{0}", data.Id)));
            cell.transform.SetParent(content,false);
        }
    }

    public void Show(Action closeCallback)
    {
        gameObject.SetActive(true);
        _closeCallback = closeCallback;

    }

    public void Close()
    {
        gameObject.SetActive(false);
        _closeCallback();
    }
}
