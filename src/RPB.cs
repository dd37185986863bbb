/*
 * Loops a radial loading fill: each frame it adds speed per second to currentAmount, and on
 * reaching 100 it hides TextLoading and starts again from 0. The last instance to run Awake is the
 * one stored in the static field.
 */
using UnityEngine;
using UnityEngine.UI;

public class RPB : MonoBehaviour
{

    public Transform LoadingBar;
    public Transform Center;
    public Transform TextIndicator;
    public Transform TextLoading;

    [SerializeField]
    public float currentAmount;
    [SerializeField]
    private float speed;

    public static RPB instance;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // With speed 50 a full cycle takes two seconds; load90 moves currentAmount to 90, so only
        // the last 10 units remain.
        if (currentAmount < 100)
        {
            currentAmount += speed * Time.deltaTime;

        }
        else
        {
            TextLoading.gameObject.SetActive(false);
            currentAmount = 0;
        }
        // currentAmount is kept on a 0 to 100 scale and divided here into the 0 to 1 fill range.
        LoadingBar.GetComponent<Image>().fillAmount = currentAmount / 100;
    }

    public void load90()
    {
        currentAmount = 90f;
    }
}
