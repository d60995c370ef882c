/*
 * Routes the in-game UI panels by priority each frame. The loading view blocks everything while
 * its bar fills; next, the gather and save views close on Fire1; and only then can the B key
 * toggle the backpack. Through PausedPlayer, player controls are paused while the loading bar
 * fills and while the backpack is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiController : MonoBehaviour
{    
    private GameObject backpacker;
    /// <summary>
    /// Tracks whether the backpack panel is open; only the B-key toggle changes it.
    /// </summary>
    private bool backpackerIsOpen;

    private bool isOpenView;

    public Aim aim;

    private GameObject gather;
    private GameObject saveView;
    private GameObject loadingView;

    private Scrollbar loadingScrollbar;
    private Text loadingText;

    private GameObject getBulletHint;

    void Start()
    {
        backpacker = transform.Find("Backpacker").gameObject;
        gather = transform.Find("Gather").gameObject;
        saveView = transform.Find("Save").gameObject;
        loadingView = transform.Find("Loading").gameObject;

        loadingScrollbar = loadingView.transform.Find("Scrollbar").GetComponent<Scrollbar>();
        loadingText = loadingView.transform.Find("Text").GetComponent<Text>();

        getBulletHint = transform.Find("StatusBar").Find("GetBulletHint").gameObject;
    }

    private void Update() {

        if (loadingView.activeInHierarchy)
        {
            if (loadingScrollbar.size < 1)
            {
                PausedPlayer.intance.PausedPlayerContoller();
                // Fills by the frame time, so going from 0 to 1 takes about one second of scaled
                // time, about 60 frames at 60 fps.
                loadingScrollbar.size += Time.deltaTime;
                loadingText.text = (loadingScrollbar.size * 100).ToString("f0") + "%";
            }
            else
            {
                PausedPlayer.intance.OpenPlayerContoller();
                loadingView.SetActive(false);
                // Reset so the next showing starts from empty.
                loadingScrollbar.size = 0;
            }
            // No other input is handled while loading.
            return;
        }


        if (gather.activeInHierarchy)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                gather.SetActive(false);
                // Returning ends this frame's handling, so a B press in the same frame is ignored.
                return;
            }
        }

        if (saveView.activeInHierarchy)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                saveView.SetActive(false);
                return;
            }
        }
        
        isOpenView = gather.activeInHierarchy || saveView.activeInHierarchy;
        // B is accepted when no gather or save view is open, or when the backpack itself is open,
        // so it can always be closed.
        if (isOpenView == false || backpackerIsOpen)
        {
            if (Input.GetKeyDown("b"))
            {
                backpackerIsOpen = !backpackerIsOpen;
                if (backpackerIsOpen == false)
                {
                    // On closing, Aim.SetNowGun is called before controls resume.
                    aim.SetNowGun();
                    PausedPlayer.intance.OpenPlayerContoller();
                }
                else
                {
                    // On opening, the GetBulletHint object is hidden and controls are paused.
                    getBulletHint.SetActive(false);
                    PausedPlayer.intance.PausedPlayerContoller();                   
                }
                backpacker.SetActive(backpackerIsOpen);
            }
        }
    }
}
