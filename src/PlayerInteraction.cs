/*
 * Remembers the fighter jet the player is near. On the interact key it calls EnterJet with the
 * player object and then forgets that jet.
 */
using UnityEngine;

public class PlayerInteraction : MonoBehaviour
{
    public KeyCode interactKey = KeyCode.E;
    private FighterJetController currentJetInRange = null;

    void Update()
    {
        if (currentJetInRange != null && Input.GetKeyDown(interactKey))
        {
            currentJetInRange.EnterJet(this.gameObject);
            currentJetInRange = null;
        }
    }

    public void SetJetInRange(FighterJetController jet)
    {
        currentJetInRange = jet;
        Debug.Log("PlayerInteraction: V dosahu stíhačky " + jet.name);
    }

    public void ClearJetInRange(FighterJetController jet)
    {
        // A jet only clears itself, so leaving one jet's range can't cancel another jet that was
        // set later.
        if (currentJetInRange == jet)
        {
            currentJetInRange = null;
            Debug.Log("PlayerInteraction: Mimo dosah stíhačky " + jet.name);
        }
    }
}
