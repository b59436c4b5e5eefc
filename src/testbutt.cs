/*
 * Clones buttonA under the same root with a new label. Clicking the clone fires buttonA's click
 * event, which logs "btnA".
 */
using UnityEngine;
using UnityEngine.UI;

public class testbutt : MonoBehaviour
{
    public Button buttonA;
    Button button;

    void Start()
    {
        buttonA.onClick.AddListener(btnA);

        button = Instantiate(buttonA,buttonA.transform.position,buttonA.transform.rotation);
        button.transform.SetParent(buttonA.transform.root);
        button.GetComponentInChildren<Text>().text = "new buttonA";
        button.onClick.AddListener(btnB);
    }

    void btnA()
    {
        Debug.Log("btnA");
    }

    void btnB()
    {
        buttonA.onClick.Invoke();
    }


}
