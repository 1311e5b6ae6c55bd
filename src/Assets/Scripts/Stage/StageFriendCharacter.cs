/*
 * Shows the first challenge friend of a stage. The friend's name goes on the label and its shadow.
 * The picture is the character's gallery sprite from the gallery bundle, or the placeholder sprite
 * when the bundle lacks it.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class StageFriendCharacter : Context
{
    public GameObject FriendImage;
    public Sprite questionCharacter;
    public Text FriendName;
    public Text FriendNameShadow;

    StageData<Template> data;

    FriendData<Template> friendData;

    AssetBundle galBundle;

    bool isProfileDone; 

    public void Initialize(StageData<Template> d)
    {
        data = d;

        galBundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GALLERY);
        // Only entry 0 of the challenge-friend table is used, so the table must not be empty.
        friendData = data.GetChallengeFriendTbl()[0] as FriendData<Template>;

        SetCharacter();
    }

    void SetCharacter()
    {
        // A friend whose character code is DEFAULT is shown with the LEBAO_DEFAULT gallery
        // picture.
        string characterCode = friendData.GetCharacterCode() == "DEFAULT" ? "LEBAO_DEFAULT" : friendData.GetCharacterCode();
        if (galBundle.Contains("CharacterGallery_" + characterCode))
        {
            FriendImage.GetComponent<Image>().sprite = galBundle.LoadAsset("CharacterGallery_" + characterCode, typeof(Sprite)) as Sprite;
        }
        else
        { 
            FriendImage.GetComponent<Image>().sprite = questionCharacter;
        }

        string name = friendData.GetName();

        FriendName.text = name;
        FriendNameShadow.text = name;
    }
}
