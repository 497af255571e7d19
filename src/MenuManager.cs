/*
 * Keeps a stack of open menus in which only the top one is active. Push minimizes the previous top
 * and enables the new one; Pop acts only on the top and re-enables the one below. Static helpers
 * route through the single currentManager, and the overlay helpers pair stack changes with a slide
 * tween, a background fade and a sound. Scheduled actions run one per frame and only while no menu
 * is open, so queued menus appear one after another.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour {

    /// <summary>
    /// The last entry is the active menu.
    /// </summary>
    private List<Menu> activeMenus = new List<Menu>();
    public List<OnActionCallback> scheduledActions = new List<OnActionCallback>();

    public bool destroyDuplicates = false;

    public interface Menu {

        string GetId();
        void MenuEnable(bool reopening);
        void MenuDisable(bool minimizing);

        void SetInteractable(bool isInteractable);

    }

    public delegate void OnActionCallback();

    public static MenuManager currentManager;

    /// <summary>
    /// The first instance becomes currentManager. With destroyDuplicates set, it survives scene
    /// loads and later copies destroy themselves; without it, later instances stay alive but are
    /// never used by the static helpers.
    /// </summary>
    private void Awake() {
        if(currentManager == null) {
            currentManager = this;
            if (destroyDuplicates) {
                DontDestroyOnLoad(gameObject);
            }
        }
        else {
            if(destroyDuplicates && currentManager != this) {
                Destroy(gameObject);
            }
        }
    }


    public static void AttemptOpen(Menu newActiveMenu, bool unique = false) {
        if(currentManager != null)
        currentManager.Push(newActiveMenu,unique);
    }

    public static void AttemptClose(Menu activeMenu) {
        if(currentManager != null)
        currentManager.Pop(activeMenu);
    }

    private void Push(Menu newActiveMenu, bool unique = false) {
        Menu current = null;
        bool isReopening = false;
        if (activeMenus.Count > 0) {
            current = activeMenus[activeMenus.Count - 1];
            // Pushing the menu that is already on top does nothing.
            if(current == newActiveMenu) {
                return;
            }
        }
        // With unique set, an existing entry is moved to the top and enabled as reopening; without
        // it, the same menu can sit in the stack twice.
        if (unique && activeMenus.Contains(newActiveMenu)) {
            int index = activeMenus.IndexOf(newActiveMenu);
            isReopening = true;
            activeMenus.RemoveAt(index);
        }
        activeMenus.Add(newActiveMenu);
        if (current != null) {
            current.MenuDisable(true);
        }
        newActiveMenu.MenuEnable(isReopening);
    }

    private void Pop(Menu activeMenu) {
        // Closing a menu that is not on top is ignored, so menus must close in reverse order of
        // opening.
        if (activeMenus.Count > 0 && activeMenus[activeMenus.Count-1] == activeMenu) {
            activeMenu.MenuDisable(false);
            activeMenus.RemoveAt(activeMenus.Count - 1);
            if(activeMenus.Count>0)
            activeMenus[activeMenus.Count - 1].MenuEnable(true);
           
        }
    }

    private void Update() {
        // Runs one action per frame; if that action opens a menu, the rest wait until the stack is
        // empty again.
        if (!hasMenuOpen() && scheduledActions.Count > 0) {
            scheduledActions[0]();
            scheduledActions.RemoveAt(0);
        }
    }

    public static void ScheduleOpen(OnActionCallback openAction) {
        if (currentManager != null) {
            currentManager.scheduledActions.Add(openAction);
        }
    }

    public bool hasMenuOpen() {
        return activeMenus.Count > 0;
    }

    public int CountOpen() {
        return activeMenus.Count;
    }

    public static void OpenWithOverlay(GameObject menuOverlay, GameObject menuContainer, Menu activeMenu, Vector2 startPos, OnActionCallback openCallback = null) {
        OpenWithOverlay(menuOverlay, menuContainer, activeMenu, startPos, openCallback, new Vector2(0.0f, 0.0f),true,true,false);
    }


    public static void OpenWithOverlay(GameObject menuOverlay, GameObject menuContainer,Menu activeMenu,Vector2 startPos,OnActionCallback openCallback,Vector2 finalPos,bool fadeBg=true,bool enableSound=true,bool unique=false) {
        menuOverlay.gameObject.SetActive(true);
        if (fadeBg) {
            FadeUtil.FadeOutBg(menuOverlay, 0.25f, 0.5f, 0.0f);
        }

        // Always pushed as unique, so reopening a menu already in the stack moves it to the top.
        AttemptOpen(activeMenu, true);

        (menuContainer.transform as RectTransform).anchoredPosition = startPos;

        if(enableSound)
        MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.menuSlides, 0.95f, 1.05f, 0.5f);

        // The click-to-close overlay is disabled during the slide; it is turned back on in the
        // completion handler only when an openCallback was given.
        if(menuOverlay.GetComponent<MenuMouseCloser>() != null) {
            menuOverlay.GetComponent<MenuMouseCloser>().enabled = false;
        }
        (menuContainer.transform as RectTransform).DOAnchorPos(finalPos, 0.33f, false).SetEase(Ease.OutSine).OnComplete(() => {
                activeMenu.SetInteractable(true);
                if (openCallback != null) {
                    openCallback();
                    if (menuOverlay.GetComponent<MenuMouseCloser>() != null) {
                        menuOverlay.GetComponent<MenuMouseCloser>().enabled = true;
                    }
                }
                
            }).SetUpdate(true);
        activeMenu.SetInteractable(false);
    }

    public static void CloseWithOverlay(GameObject menuOverlay, GameObject menuContainer,Menu activeMenu, Vector2 finalPos, OnActionCallback closeCallback = null,float closeTime=0.33f,bool fadeBg=true,bool enableSound=true) {
        if (fadeBg) {
            FadeUtil.FadeOutBg(menuOverlay, closeTime*0.75f, 0.0f, 0.5f);
        }

        if(menuOverlay.GetComponent<MenuMouseCloser>()!=null) {
            menuOverlay.GetComponent<MenuMouseCloser>().enabled = false;
        }

        activeMenu.SetInteractable(false);
        if (enableSound)
            MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.menuSlides, 0.95f, 1.05f, 0.5f);

        (menuContainer.transform as RectTransform).DOAnchorPos(finalPos, closeTime, false).SetEase(Ease.InSine).OnComplete(() => {
            AttemptClose(activeMenu);
            menuOverlay.gameObject.SetActive(false);
            if(closeCallback != null) {
                closeCallback();
            }
        }).SetUpdate(true);
    }

    public Menu getCurrentMenu() {
        if(activeMenus.Count>0) {
            return activeMenus[activeMenus.Count - 1];
        }
        return null;
    }

    public void DebugListMenus() {
        for(int i=0;i<activeMenus.Count;i++) {
            Debug.Log("Open Menu:" + activeMenus[i].GetId());
        }
    }

    public bool isOpen(Menu menu) {
        return activeMenus.Contains(menu);
    }
}
