/*
 * Shows two kinds of text through one static instance. The first is a stack of score messages,
 * each fading in, holding and fading out. The second is a system box that shows the latest four
 * lines until its four-second timer lapses and then fades. Adding a score message shifts every
 * slot down one place and reuses slot zero, while Update drives each slot's state machine and the
 * fade of the system box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameMessage : MonoBehaviour {
    
    [System.Serializable]
    public class ScoreMessage {
        public Text label;
        public float time;
        /// <summary>
        /// 0 - OFF
        /// 1 - APPEAR
        /// 2 - WAITING TO DISAPEAR
        /// 3 - DISAPEAR
        /// </summary>
        public int state;
    }

    public static GameMessage INSTANCE;

    public Text systemMessage;
    public ScoreMessage[] scoreMessages;

    private GameTimer systemMessageTimer;
    private float systemMessageAlpha = 0;

    private List<string> currentSystemMessages = new List<string>();

	void Start () {
        // A newer instance replaces the older one, and the older one's whole GameObject is
        // destroyed.
        if(INSTANCE != null)
            Destroy(INSTANCE.gameObject);
        INSTANCE = this;

        systemMessageTimer = new GameTimer(4f, false);
    }
	
	void Update () {
        foreach (ScoreMessage scoreMessage in scoreMessages)
        {
            // Apparition du message
            if (scoreMessage.state == 1)
            {
                // Time grows by 8 per second, so the fade-in lasts 1/8 s and ends at alpha 0.9;
                // the message then holds for 1.5 s.
                scoreMessage.time += Time.deltaTime * 8f;
                scoreMessage.time = scoreMessage.time > 1 ? 1 : scoreMessage.time;

                scoreMessage.label.color = new Color(scoreMessage.label.color.r, scoreMessage.label.color.g, scoreMessage.label.color.b, scoreMessage.time * 0.9f);

                if (scoreMessage.time >= 1)
                {
                    scoreMessage.time = 0;
                    scoreMessage.state = 2;
                }
            }
            else if (scoreMessage.state == 2)
            {
                scoreMessage.time += Time.deltaTime / 1.5f;

                if (scoreMessage.time >= 1)
                {
                    scoreMessage.time = 0;
                    scoreMessage.state = 3;
                }
            }

            // Disparition du message
            if (scoreMessage.state == 3)
            {
                // This is a separate if, so a slot that has just entered state 3 starts fading in
                // the same frame. The fade-out from 0.9 takes half a second, after which the slot
                // returns to state 0.
                scoreMessage.time += Time.deltaTime * 2f;
                float val = Mathf.Lerp(0.9f, 0, Mathf.SmoothStep(0, 1, scoreMessage.time));
                scoreMessage.label.color = new Color(scoreMessage.label.color.r, scoreMessage.label.color.g, scoreMessage.label.color.b, val);

                if (scoreMessage.time >= 1)
                {
                    ResetScoreMessage(scoreMessage);
                }
            }
        }


        #region SystemMessage
        // The box fades over half a second with SmoothStep. The list is emptied only once alpha
        // reaches 0, so older lines stay listed until then.
        if (!systemMessageTimer.IsPlaying() || systemMessageTimer.IsDone()) {
            systemMessageTimer.Stop();
            if (currentSystemMessages.Count > 0) {
                systemMessageAlpha -= Time.deltaTime * 2f;
                systemMessageAlpha = systemMessageAlpha < 0 ? 0 : systemMessageAlpha;
                float val = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0, 1, systemMessageAlpha));
                systemMessage.color = new Color(systemMessage.color.r, systemMessage.color.g, systemMessage.color.b, val);
                if (systemMessageAlpha <= 0) {
                    currentSystemMessages.Clear();
                }
            }
        }
        #endregion
    }

    public void AddScoreMessage(string message, GameMessageType_Enum type) {
        TranslateScoreMessages();
        ScoreMessage sm = GetNextScoreMessage();
        sm.label.text = message;
        // Text is red for DEAD and white otherwise, and it starts transparent in state 1 so that
        // Update fades it in.
        sm.label.color = (type == GameMessageType_Enum.DEAD) ? Color.red : Color.white;
        sm.label.color = new Color(sm.label.color.r, sm.label.color.g, sm.label.color.b, 0);
        sm.state = 1;
    }

    public void AddSystemMessage(string message) {
        currentSystemMessages.Add(message);
        systemMessageTimer.Stop();
        systemMessageTimer.Start();
        // Alpha returns to 1 and the colour to white, so each new message shows the box fully
        // opaque.
        systemMessageAlpha = 1f;
        systemMessage.color = Color.white;
        systemMessage.text = string.Empty;
        // With six messages queued, i runs from 2 to 5, so only the four newest show, one per line
        // with the newest last.
        for (int i = Mathf.Max(currentSystemMessages.Count - 4, 0) ; i < currentSystemMessages.Count; i++)
        {
            if (systemMessage.text.Length > 0)
                systemMessage.text += "\n";
            systemMessage.text += currentSystemMessages[i];
        }
    }

    private ScoreMessage GetNextScoreMessage() {
        return scoreMessages[0];
    }

    /// <summary>
    /// Use before adding a new ScoreMessage
    /// </summary>
    private void TranslateScoreMessages() {
        // Copying runs from the end backward so that no slot is overwritten before it is copied,
        // and the last slot's contents are dropped. For example, with three slots, slot 1 moves to
        // 2 and slot 0 moves to 1.
        for (int i = scoreMessages.Length - 2; i >= 0; i--)
        {
            scoreMessages[i + 1].label.color = scoreMessages[i].label.color;
            scoreMessages[i + 1].label.text = scoreMessages[i].label.text;
            scoreMessages[i + 1].time = scoreMessages[i].time;
            scoreMessages[i + 1].state = scoreMessages[i].state;
        }
        ResetScoreMessage(scoreMessages[0]);
    }

    private void ResetScoreMessage(ScoreMessage sm) {
        sm.label.color = new Color(1, 1, 1, 0);
        sm.label.text = string.Empty;
        sm.time = 0;
        sm.state = 0;
    }
}
