/*
 * Forwards animation events to the assigned Rabbit, clearing its pick and place animation flags.
 */
using UnityEngine;

public class RabbitAnimEventReciever : MonoBehaviour
{
    public Rabbit Rabbit;

    public void OnPickItemAnimOver()
    {
        Rabbit.OnPickItemAnimOver();
    }

    public void OnPlaceItemAnimOver()
    {
        Rabbit.OnPlaceItemAnimOver();
    }
}
