/*
 * Shows the result screen for a claimed letter. Show stores the letter, the XP from the rewards
 * and a close callback, then starts the animated panel with the letter's background and avatar. It
 * then fills the reply and audience hearts, the feedback counts and a face sprite from the
 * letter's feedback. Close stops the panel and runs the stored callback, so Show has to run before
 * Close. Sharing pauses the panel and resumes it when the reaction popup closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;
using Network;

public class ClaimResultController : MonoBehaviour
{
    [SerializeField] MainController mainController;
    [SerializeField] GameObject replyContainer;
    [SerializeField] GameObject noReplyContainer;
    [SerializeField] Text letterNameText;
    [SerializeField] AnimePanel animePanel;
    [SerializeField] HeartView[] mainHearts;
    [SerializeField] HeartView[] audienceHearts;
    [SerializeField] Text badCount;
    [SerializeField] Text normalCount;
    [SerializeField] Text goodCount;
    [SerializeField] Text greatCount;
    [SerializeField] Sprite[] faceSprites;
    [SerializeField] Image faceImage;
    [SerializeField] Button closeButton;

    Letter _letter;
    int _xp;
    Action _onClose;

    public void Show(Letter letter, Rewards rewards, Action onClose)
    {
        _letter = letter;
        _xp = rewards.XP;
        gameObject.SetActive(true);
        _onClose = onClose;
        closeButton.interactable = true;
        animePanel.SetSkins(letter.BG, letter.Avatar);
        animePanel.SetLetter(letter);
        animePanel.Play();
        updateView();
    }

    public void Close()
    { 
        animePanel.Stop();    
        gameObject.SetActive(false);
        _onClose();
    }

    void updateView()
    {
        UserModel userModel = ModelManager.GetData<UserModel>();
        Feedback feedback = _letter.Feedback;
        
        letterNameText.text = string.Format(userModel.GetText("ui_from_user"), _letter.Nickname);
        // A negative reply count is clamped to zero, so it selects the no-reply container and face
        // sprite 0.
        int reply = feedback.Reply;        
        if(reply < 0) {
            reply = 0;
        }
        if(reply > 0) {
            replyContainer.SetActive(true);
            noReplyContainer.SetActive(false);            
        } else {
            replyContainer.SetActive(false);
            noReplyContainer.SetActive(true);
        }
        
        for (int i = 0; i < mainHearts.Length; i++)
        {
            mainHearts[i].SetIsFill(i < reply);
        }
        // Audience hearts show the XP not covered by the reply. For example, XP 5 with reply 2
        // fills the first three audience hearts, and a negative difference fills none.
        int audienceCount = _xp - reply ;
        for (int i = 0; i < audienceHearts.Length; i++)
        {
            audienceHearts[i].SetIsFill(i < audienceCount);
        }

        badCount.text = feedback.Bad.ToString();
        normalCount.text = feedback.Ok.ToString();
        goodCount.text = feedback.Good.ToString();
        greatCount.text = feedback.Great.ToString();

        // The reply value indexes the face sprites directly, so faceSprites needs an entry for
        // every reply value the letter can carry.
        faceImage.sprite = faceSprites[reply];
    }


    public void OnShareClick()
    {
        animePanel.Stop();
        // The panel stays stopped while the reaction popup is open and plays again only from that
        // popup's close callback.
        mainController.ShowSekkyoReactionPopup(true, _letter, _letter.BG, _letter.Avatar, ()=> {
            animePanel.Play();
        });
    }
}
