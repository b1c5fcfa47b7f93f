/*
 * Goal zone for Elimination and Escort levels: it shows a green indicator and reacts when a
 * collider on the Unit layer enters. A multistage goal moves its parent to NextPosition once,
 * updating objective text, dialogue and music; the next entry ends the level as a win.
 */
using UnityEngine;

public class DestinationPoint : MonoBehaviour {
    public bool Multistage;
    public Transform NextPosition;
    public int DialogueNumber = 1;
    [TextArea]
    public string NewMessage;
    public AudioClip NewBgMusic;

    void Start() {
        if (GameManager.instance.LevelObjective == Objective.Elimination || GameManager.instance.LevelObjective == Objective.Escort)
            UIManager.instance.CreateIndicator(transform, Color.green, false);
    }

    void OnTriggerEnter(Collider other) {
        // NameToLayer gives -1 for an undefined layer, so the first test prevents a match when no
        // Unit layer exists.
        if (LayerMask.NameToLayer("Unit") != -1 && ((other.gameObject.layer == LayerMask.NameToLayer("Unit")))) {
            if (GameManager.instance.LevelObjective == Objective.Elimination || GameManager.instance.LevelObjective == Objective.Escort) {
                if (Multistage) {
                    transform.parent.position = NextPosition.position;
                    Multistage = false;
                    GameManager.instance.ObjectiveDescription = NewMessage;
                    UIManager.instance.ReadDialogueBox(DialogueNumber, string.Empty, string.Empty, 5);
                    if (NewBgMusic != null)
                        AudioManager.instance.ChangeMusic(NewBgMusic);
                } else
                    GameManager.instance.LevelEnd(true);
            }
        }
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Gizmos.DrawCube(transform.position, GetComponent<Collider>().bounds.size);
    }
}
