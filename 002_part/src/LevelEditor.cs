using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills puzzle slots with the robots already in the scene. Positions are captured in Awake and
/// used on the first Update, after every Start has run.
/// </summary>
public class LevelEditor : MonoBehaviour
{
    private Dictionary<Robot, Vector3> originalPositions = new Dictionary<Robot, Vector3>();
    
    //This boolean should hold true only the first time Update is called.  It is
    //used to determine which slots in the puzzle should be filled with bots from the beginning.
    private bool firstUpdate = true;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Only the first frame does the assignment, since later frames find bots already in slots.
        if (firstUpdate)
        {
            firstUpdate = false;

            //since there are no bots in the slots at the beginning, look through all of them
            Robot[] allbots = FindObjectsOfType(typeof(Robot)) as Robot[];
            foreach (Robot bot in allbots)
            {
                foreach (Transform slot in Robofonics.slotList)
                {
                    //checks distance between bot and slot, no bot in slot.
                    if (Mathf.Abs(slot.transform.position.x - originalPositions[bot].x) < (Item.distanceBetweenItems/3) && !slot.GetComponent<Slot>().ContainsBot())
                    {
                        slot.gameObject.SendMessage("SetBotHandler", bot.gameObject);
                        SendMessage("ResetFromMenuHandler", bot.transform);
                        bot.SendMessage("LastSlotHandler", slot);
                        // Each bot takes only the first free matching slot.
                        break;
                    }
                }
            }
        }
    }

    void Awake()
    {
        Robot[] allbots = FindObjectsOfType(typeof(Robot)) as Robot[];
        foreach (Robot bot in allbots)
        {
            originalPositions[bot] = bot.transform.position;
        }
    }
}
