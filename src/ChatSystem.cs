using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Lobby message box: keeps the latest messages and shows them in one Text, oldest first.
/// </summary>
public class ChatSystem : MonoBehaviour {

	public Text content;				// Where the messages are shown
	public int maxMessages = 8;			// Older messages are dropped beyond this count

	private List<string> messages = new List<string>();

	/// <summary>
	/// A message is kept whole (it may hold several lines and colour tags), so dropping the oldest
	/// never cuts a tag in half.
	/// </summary>
	public void AddMessage(string message) {
		messages.Add (message.EndsWith ("\n") ? message : message + "\n");
		while (messages.Count > maxMessages) {
			messages.RemoveAt (0);
		}

		content.text = string.Concat (messages.ToArray ());
	}

}
