/*
 * Shows the attached AppParams param, converted to text, as the title label, if that component
 * exists.
 */
using UnityEngine;

public class BigLoading : MonoBehaviour
{

    void Start()
    {
        if (base.gameObject.GetComponent<AppParams>() == null)
        {
            return;
        }
        string text = base.gameObject.GetComponent<AppParams>().param.ToString();
        this.title.GetComponent<UILabel>().text = text;
    }

    void Update()
    {

    }

    public GameObject title;
}
