/*
 * Shows a modal dialogue box with an actor's sprite, name and message, and freezes the game by
 * setting timeScale to 0. OK closes the box, restores time and advances the script through
 * ScriptEditor.NextStep.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Dialogue : Singleton<Dialogue>
{
    [System.Serializable]
    public enum Actors
    {
        SarahDirt,
        SarahDirtAgressive,
        SarahDirtTaunt,
        SarahClean,
        DrHiggs,
        KobyParker,
        Logo
    }

    public GameObject DualogueObject;
    public Image ActorIamge;
    public Text ActorName;
    public Text Message;

    [System.Serializable]
    public class Actor
    {
        public string ActorName;
        public Dialogue.Actors ActorID;
        public Sprite ActorSprite;
    }

    public List<Actor> ActorList = new List<Actor>();

	public void ShowDialogue(Dialogue.Actors actor, string message)
    {
        Camera.main.SendMessage("PlaySound", "Bell");

        Actor currentActor = null;

        // The whole list is scanned without breaking, so if two entries share an ActorID the last
        // one wins.
        for(int i=0;i<ActorList.Count;i++)
        {
            if (ActorList[i].ActorID == actor)
                currentActor = ActorList[i];
        }

        if (currentActor == null)
        {
            // Unknown actor: the method logs and returns without showing the box or pausing,
            // though the bell sound has already played.
            Debug.Log("Cannot find "+actor.ToString()+" actor");
            return;
        }

        ActorIamge.sprite = currentActor.ActorSprite;
        ActorName.text = currentActor.ActorName;
        Message.text = message;

        // The message is also handed to the Localize component as a term key, alongside the raw
        // text set above.
        Message.gameObject.GetComponent<I2.Loc.Localize>().SetTerm(message);

        DualogueObject.SetActive(true);
        Time.timeScale = 0;
	}

    public void OK()
    {
        Camera.main.SendMessage("PlaySound", "Dialogue");
        DualogueObject.SetActive(false);
        Time.timeScale = 1;
        ScriptEditor.GetInstance().NextStep();
    }
}
