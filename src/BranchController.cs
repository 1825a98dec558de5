using System.Collections.Generic;
using UnityEngine;
using Model;

public class OnBranchCompleted : UnityEngine.Events.UnityEvent<bool>
{
}

public class BranchController : MonoBehaviour
{
    [SerializeField]
    private MainController _mainController;
    public OnBranchCompleted OnBranchCompleted = new OnBranchCompleted();

    public void Start()
    {
        Branch.initSession(branchCallback);
        Debug.Log("Branch:initSession");
    }

    /// <summary>
    /// OnBranchCompleted fires once per callback. It is true only when the link metadata has type
    /// "letter" and an id, which forces that letter. Errors and other links give false.
    /// </summary>
    void branchCallback(BranchUniversalObject buo, BranchLinkProperties linkProps, string error)
    {
        Debug.Log("Branch:branchCallback");
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogWarning(error);
            OnBranchCompleted.Invoke(false);
            return;
        }
        Dictionary<string, string> metadata = buo.metadata.GetCustomMetadata();
        if (metadata.ContainsKey("type") && (metadata["type"] == "letter") && metadata.ContainsKey("id"))
        {
            string letterId = metadata["id"];
            _mainController.GameModel.ForceSetLetter(letterId);
            OnBranchCompleted.Invoke(true);
        }
        else
        {
            OnBranchCompleted.Invoke(false);
        }
    }
}
