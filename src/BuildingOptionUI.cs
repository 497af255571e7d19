/*
 * Shows one building-menu option as a button: Init copies a BuildingOption's text, icon and two
 * delegates into it, and Unity UI events then call OnClick, OnSelect and OnDeselect, which forward
 * to those delegates.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuildingOptionUI : MonoBehaviour {

    public TextMeshProUGUI caption;
    public Image iconImage;
    BuildingProcessor.BuildingOption.Callback clickCallback;
    BuildingProcessor.BuildingOption.HoverCallback hoverCallback;


    [System.Serializable]
    public struct IconRecord{
        public BuildingProcessor.BuildingOption.ICON_TYPE iconType;
        public Sprite sprite;
    }

    public IconRecord[] possibleIcons;
    
    public void Init(BuildingProcessor.BuildingOption.ICON_TYPE icon, string _text, BuildingProcessor.BuildingOption.Callback _callback, BuildingProcessor.BuildingOption.HoverCallback _hoverCallback){
        caption.text = _text;
        clickCallback = _callback;
        hoverCallback = _hoverCallback;
        
        // Every record whose type matches is applied, so with duplicates the last one wins; with
        // no match the image keeps the sprite it already had.
        for(int i=0; i< possibleIcons.Length; i++){
            if(possibleIcons[i].iconType == icon){
                iconImage.sprite = possibleIcons[i].sprite;
                // Sizes the image to twice the sprite's pixel rect, e.g. a 16x24 sprite becomes
                // 32x48.
                iconImage.rectTransform.sizeDelta = new Vector2(iconImage.sprite.rect.width * 2.0f, iconImage.sprite.rect.height *2.0f );
            }
        }
    }
    

    void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void OnClick(){
        // The confirm sound plays even for options built with a null click callback, such as the
        // failure messages that BuildingProcessor adds.
        MusicHolder.instance.PlayButtonConfirm();
        if(clickCallback != null){
            clickCallback();
        }
    }
    public void OnSelect(){
        if(hoverCallback != null){
            hoverCallback();
        }
    }
	public void OnDeselect(){
		if(hoverCallback != null){
			EffectDirector.activeDirector.HideHint();
		}
	}
}
