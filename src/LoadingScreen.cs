/*
 * Shows the loading canvas from GameLoadBegin until PlayerPressedStart. On load begin it resets
 * the progress widgets, places the loading-screen object from the asset caches in prefabSlot and
 * starts a coroutine that polls the game loader once per frame, updating the text and bar until
 * loading completes.
 */
using GALRANIA.Messages;
using GALRANIA.SaveLoad;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    public TMP_Text loadingComplete;
    public TMP_Text progressText;
    public Slider LoadingBar;
    public GameObject prefabSlot;

    [SerializeField]
    private GameObject loadingIndicator;

    private int textIndex;
    private int loadProgress;
    private Canvas thisCanvas;
    private GameLoader loader;
    private GameObject screenPrefab;

    
    private void Awake()
    {
        Messenger.AddListener(LoadEvents.GameLoadBegin, OnGameLoadBegin);
        Messenger.AddListener(LoadEvents.PlayerPressedStart, OnPlayerPressStart);
        thisCanvas = GetComponent<Canvas>();
        thisCanvas.enabled = false;
    }


    private void OnGameLoadBegin()
    {
        thisCanvas.enabled = true;
        progressText.text = "0%";
        loader = GameServices.gameLoader;
        LoadingBar.value = 0f;
        screenPrefab = GameServices.assetCaches.GetLoadingScreen();
        // Passing false keeps the object's local layout relative to the slot.
        screenPrefab.transform.SetParent(prefabSlot.transform, false);
        StartCoroutine(WatchLoadingProgress());
    }


    private void OnPlayerPressStart()
    {
        thisCanvas.enabled = false;
    }


    private System.Collections.IEnumerator WatchLoadingProgress()
    {
        while (!loader.LoadingComplete)
        {
            // Yields before reading, so the first update comes a frame after the load begins.
            yield return null;

            if (loader.LoaderProgress != loadProgress) {
                progressText.text = loader.LoaderProgress + "% (" + loader.loaderMessage + ")";
            }
            LoadingBar.value = loader.LoaderProgress;

        }

        // At completion the progress text and spinner hide and the completion text shows; the
        // canvas itself stays up until the start event.
        progressText.gameObject.SetActive(false);
        loadingComplete.gameObject.SetActive(true);
        loadingIndicator.SetActive(false);
        yield return null;
    }
}
