using UnityEngine;

/// <summary>
/// The level's dialogues; UIManager.ReadDialogueBox types one out by its index.
/// </summary>
public class DialogueBox : MonoBehaviour
{
    public Dialogue[] DialogueScenario = new Dialogue[0];
}

[System.Serializable]
public class Dialogue
{
    public string SpeakerName;
    public DialogueContent[] DialogueContent = new DialogueContent[0];
}

/// <summary>
/// One line: its voice clip, if any, plays as the text starts typing.
/// </summary>
[System.Serializable]
public class DialogueContent
{
    public AudioClip SpeechVoice;
    [TextArea]
    public string DialogueText;
}
