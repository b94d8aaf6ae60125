/*
 * Displays a coin count in the Text found on Awake; coinsChanged overwrites it with the number as
 * plain digits.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoCoinsUI : MonoBehaviour
{

    private Text text;

    void Awake()
    {
        text = GetComponentInChildren<Text>();
    }

    public void coinsChanged(int coins)
    {
        text.text = coins.ToString();
    }

    void Start()
    {
    
    }

    void Update()
    {

    }
}
