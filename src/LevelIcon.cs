/*
 * Shows the user's level and an XP gauge, recomputing both whenever the XP property is set. That
 * happens on start and on every config or user data change.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;


public class LevelIcon : MonoBehaviour
{

    [SerializeField]
    private Image _xpGauge;
    [SerializeField]
    private Text _level;

    private int _xp;

    public int XP
    {
        get
        {
            return _xp;
        }
        set
        {
            _xp = value;
            updateView();
        }
    }
    // Use this for initialization
    void Start()
    {
        // Assigning through the property rather than _xp triggers the first view update.
        XP = ModelManager.GetData<UserModel>().XP;

        ModelManager.GetData<ConfigModel>().ConfigUpdated.AddListener(dataUpdated);
        ModelManager.GetData<UserModel>().UserDataChanged.AddListener(dataUpdated);
    }

    void OnDestroy()
    {
        ModelManager.GetData<ConfigModel>().ConfigUpdated.RemoveListener(dataUpdated);
        ModelManager.GetData<UserModel>().UserDataChanged.RemoveListener(dataUpdated);
    }

    private void dataUpdated()
    {
        XP = ModelManager.GetData<UserModel>().XP;
    }

    private void updateView()
    {
        var userModel = ModelManager.GetData<UserModel>();
        // The gauge shows the remainder of the ratio: a ratio of 0.25 fills 0.75 of the image.
        _xpGauge.fillAmount = 1 - userModel.CalcXPRatio(XP);
        _level.text = ModelManager.GetData<ConfigModel>().GetLevel(XP).ToString();
    }
}
