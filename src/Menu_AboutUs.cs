/*
 * Singleton about-us panel: Awake stores the instance for the static Instance getter, and Show and
 * Hide only defer to the base panel behaviour.
 */
using UnityEngine;

public class Menu_AboutUs : MonoBehaviourUI
{


    public static Menu_AboutUs m_instance;
    public static Menu_AboutUs Instance
    {
        get
        {
            return m_instance;
        }
    }

    private void Awake()
    {
        m_instance = this;
    }

    void Start()
    {
        
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }
}
