/*
 * Toggles two sets of objects to switch between the shop and the menu. When online, EnterShop
 * shows a loader and waits for ShopManager to finish loading. It gives up on a load error or after
 * about 60 seconds; otherwise, after a further second, it shows the shop, with the offline notice
 * active if the store is not loaded. ExitShop reverses the toggling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ShopUI : MonoBehaviour
{
    public GameObject OfflineMode;
    public GameObject[] ToShow;
    public GameObject[] ToHide;
    public bool ShowHideOnAwake;
    public bool ShowHideOnStart;
    private bool ShowLoadingError;

    private void Awake()
    {
        if (ShowHideOnAwake)
        {
            // Puts the objects into the shop-open state as soon as this component wakes.
            Show();
            Hide();
        }
    }

    private void Start()
    {
        if (ShowHideOnStart)
        {
            Show();
            Hide();
        }
    }

    public void EnterShop()
    {
        StartCoroutine(LoadShop());
    }

    private IEnumerator LoadShop()
    {
        PlayServices.GetInstance().ShowLoader("Loading purchases...");

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (!ShopManager.GetInstance().Loaded)
                ShopManager.GetInstance().Init();

            float timer = 0;
            ShowLoadingError = false;
            while (!ShopManager.GetInstance().Loaded)
            {
                if (ShopManager.GetInstance().ErrorLoading && !ShowLoadingError)
                {
                    ShowLoadingError = true;
                    AndroidMessage.Create("Error loading.", ShopManager.GetInstance().ErrorMessage);
                    PlayServices.GetInstance().HideLoader();
                    // On error the coroutine ends here and the shop is never shown; the 60-second
                    // timeout does the same without a message.
                    yield break;
                }

                if (timer > 60)
                {
                    PlayServices.GetInstance().HideLoader();
                    yield break;
                }
                yield return null;

                timer += Time.deltaTime;
            }
        }

        // The offline path reaches this point at once, so the shop opens in offline mode after the
        // one-second wait.
        yield return new WaitForSeconds(1f);
        OfflineMode.SetActive(!ShopManager.GetInstance().Loaded);

        PlayServices.GetInstance().AnalyticsSendView("Shop");
        Show();
        Hide();
    }

    public void ExitShop()
    {
        PlayServices.GetInstance().AnalyticsSendView("Main Menu");
        Show(true);
        Hide(true);
    }

    /// <summary>
    /// reverse flips the result: Show(true) deactivates ToShow and Hide(true) activates ToHide.
    /// </summary>
    private void Show(bool reverse = false)
    {
        if (ToShow == null || ToShow.Length == 0) return;

        foreach (var go in ToShow)
        {
            go.SetActive(!reverse);
        }
    }

    private void Hide(bool reverse = false)
    {
        if (ToHide == null || ToHide.Length == 0) return;

        foreach (var go in ToHide)
        {
            go.SetActive(reverse);
        }
    }
}
