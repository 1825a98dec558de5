/*
 * Holds a confirm popup's text, cost and callbacks, and checks affordability.
 */
using System;
using Model;

public class PopupModel
{
    public string Message;
    public string LeftButtonText;
    public string RightButtonText;
    public int Cost;
    public Action okCallback;
    public Action cancelCallback;

    public bool HasEnoughCurrency()
    {
        UserModel userModel = ModelManager.GetData<UserModel>();
        // Equal amounts pass, e.g. Cost 10 with TotalHC 10 is true.
        return Cost <= userModel.TotalHC;
    }
}
