/*
 * Builds the plane selection strip. initialize loads every GameObject under the Resources folder
 * Planes and creates one button per plane under content. It lays the buttons out in a centred row
 * and fills each with the plane's name and image from its MainPlane component. Clicking a button
 * hides the selection panel, using the welcome-screen variant if an object named pnlWelcome exists
 * at load time, and then stores the chosen id. setPlaneId saves that id to PlayerPrefs and
 * refreshes the image and text of the scene object btn_SelectPlane.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlaneLoader : MonoBehaviour
{
    public Transform content;
    public GameObject btnPrefab;

    List<GameObject> _planes;
    List<GameObject> _objects;

    public GameObject selectPlaneButton;

    /// <summary>
    /// Guards against building the buttons twice; set at the end of initialize.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Horizontal gap between buttons, in the parent's local units.
    /// </summary>
    float spacing = 5;


    void Start()
    {
        if (!_initialized)
        {
            initialize();
        }
    }

    void initialize()
    {
        _objects = new List<GameObject>();
        _planes = new List<GameObject>();

        Object[] loadedPlanes;
        loadedPlanes = Resources.LoadAll("Planes", typeof(GameObject));

        if (_planes != null)
        {
            for (int i = 0; i < loadedPlanes.Length; i++)
            {
                _planes.Add(loadedPlanes[i] as GameObject);

                _objects.Add(Instantiate(btnPrefab, Vector3.zero, Quaternion.identity) as GameObject);
                _objects[i].transform.SetParent(content, false);
                // X = i*(w+spacing) - (n-1)*(w/2+spacing/2), which centres the row; e.g. three
                // 100-wide buttons with spacing 5 sit at -105, 0 and 105.
                _objects[i].transform.localPosition = new Vector3(((i) * (btnPrefab.GetComponent<RectTransform>().sizeDelta.x + spacing)) - ((loadedPlanes.Length - 1) * ((btnPrefab.GetComponent<RectTransform>().sizeDelta.x / 2) + (spacing / 2))), 0, 0);

                _objects[i].transform.FindChild("Text").GetComponent<Text>().text = _planes[i].GetComponent<MainPlane>().planeName;
                _objects[i].transform.FindChild("Image").GetComponent<Image>().sprite = _planes[i].GetComponent<MainPlane>().planeMainImage;

                // Declared inside the loop so each click handler captures its own plane's id
                // rather than a shared loop variable.
                int tempId = _planes[i].GetComponent<MainPlane>().planeId;
                // Decided per button at build time; GameObject.Find sees only active objects, so
                // the welcome variant is used only if that panel is active when initialize runs.
                if (GameObject.Find("pnlWelcome") != null)
                {

                    _objects[i].GetComponent<Button>().onClick.AddListener(() =>
                    {
                        selectPlaneButton.GetComponent<SelectPlaneButton>().HidePlaneSelectWelcomeScreen();
                        setPlaneId(tempId);
                    });
                }
                else
                {
                    _objects[i].GetComponent<Button>().onClick.AddListener(() =>
                    {
                        selectPlaneButton.GetComponent<SelectPlaneButton>().HidePlaneSelect();
                        setPlaneId(tempId);
                    });
                }

            }
            // Run once after all buttons are added so the fitter works on the complete row.
            content.GetComponent<MyContentFitter>().Update();
            content.GetComponent<MyContentFitter>().showRectBegin();
        }

        _initialized = true;
    }

    string getPlaneName(int id)
    {
        if (_initialized)
        {
            for (int i = 0; i < _planes.Count; i++)
            {
                if (_planes[i].GetComponent<MainPlane>().planeId == id)
                {
                    return _planes[i].GetComponent<MainPlane>().planeName;
                }
            }
            // Fallback text when no loaded plane has the requested id.
            return "KEEN NAAM";
        }
        // Reached before initialize ran: builds the lists, then retries; the retry finds
        // _initialized true, so it recurses at most once.
        initialize();
        return getPlaneName(id);
    }


    public void setPlaneId(int id)
    {
        // Persisted under planeID, the same key PlayerSettings writes.
        PlayerPrefs.SetInt("planeID", id);
        GameObject.Find("btn_SelectPlane").transform.FindChild("Image").GetComponent<PlaneSkin>().ApplyPlaneSkin(id);
        GameObject.Find("btn_SelectPlane").transform.FindChild("Text").GetComponent<Text>().text = getPlaneName(id);
    }

    void Update()
    {

    }

}
