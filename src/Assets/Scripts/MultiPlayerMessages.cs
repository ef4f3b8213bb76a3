/*
 * Builds and parses the text messages sent between multiplayer peers. Each message joins its
 * fields with "::". The MessageType number comes first, then the game ping number, then values
 * that depend on the type. For example, GetGameStartMessage(3, 12, 2) gives "2::3::12::2".
 * ParseMessage splits the text, turns the first field into a MessageType, checks the field count
 * for that type, and passes the values to the matching GameController callback. Messages with the
 * wrong count are dropped without notice.
 */
using UnityEngine;
using System;
using System.Globalization;
using PreviewLabs;

public class MultiPlayerMessages {
	
	/// <summary>
	/// The numeric values are written on the wire, so reordering these members would change the
	/// meaning of messages exchanged with other peers. Ping is 0, random number 1, game start 2,
	/// completed 3 and progress 4.
	/// </summary>
	private enum MessageType {
		kPingMessage = 0,
		kRandomNumberMessage,
		kGameStartMessage,
		kGameCompletedMessage,
		kGameProgressStatusMessage
	}
	


    public static string GetSendPingMessage(int gamePingNumber) {
		return "" + (int)MessageType.kPingMessage + "::" + gamePingNumber;
	}

    public static string GetSendRandomNumberMessage(int gamePingNumber, int randomNumber) {
		return "" + (int)MessageType.kRandomNumberMessage + "::" + gamePingNumber + "::" + randomNumber;
	}
	
    public static string GetGameStartMessage(int gamePingNumber, int levelNumber, int packNumber) {
		return "" + (int)MessageType.kGameStartMessage + "::" + gamePingNumber + "::" + levelNumber + "::" + packNumber;
	}

    /// <summary>
    /// The float is written with the invariant culture, so it always uses a '.' decimal point, and
    /// ParseMessage reads it back with the same culture. For example, 41.5 becomes "3::N::41.5".
    /// </summary>
    public static string GetGameCompletedMessage(int gamePingNumber, float secondsTaken) {
		return "" + (int)MessageType.kGameCompletedMessage + "::" + gamePingNumber + "::" + secondsTaken.ToString(CultureInfo.InvariantCulture);
	}

    public static string GetGameProgressStatusMessage(int gamePingNumber, int progress) {
		return "" + (int)MessageType.kGameProgressStatusMessage + "::" + gamePingNumber + "::" + progress;
	}
	
	
	
	
	
	
	public static void ParseMessage(string message, GameController gameController) {
		Debug.Log ("ParseMessage: " + message);
		String[] delimiters = {"::"};
		
		// RemoveEmptyEntries drops empty fields, so "1::::5" splits to ["1","5"]. That has length
		// 2 and is rejected for type 1, which needs 3 fields.
		string[] splitStrings = message.Split(delimiters, StringSplitOptions.RemoveEmptyEntries); 
		
		
		if (splitStrings.Length > 0) {
			// A non-numeric first field makes Convert.ToInt32 throw, and nothing here catches it.
			// A number outside the enum casts without error but matches no case, so the message is
			// ignored.
			MessageType messageType = (MessageType)Convert.ToInt32(splitStrings[0]);
			Debug.Log ("ParseMessage: messageType: " + messageType);
			switch (messageType) {
			case MessageType.kPingMessage:						
				
				if (splitStrings.Length == 2) {
					int gamePingNumber = Convert.ToInt32(splitStrings[1]);
					gameController.OnMultiPlayerGamePingMessage(gamePingNumber);
				}
				
				break;
			case MessageType.kRandomNumberMessage:				
				
				if (splitStrings.Length == 3) {
					int gamePingNumber = Convert.ToInt32(splitStrings[1]);
					int randomNumber = Convert.ToInt32(splitStrings[2]);	
					gameController.OnMultiPlayerRandomNumberMessage(gamePingNumber, randomNumber);
				}
				
				break;
			case MessageType.kGameStartMessage:					
				
				if (splitStrings.Length == 4) {
					int gamePingNumber = Convert.ToInt32(splitStrings[1]);
					int levelNumber = Convert.ToInt32(splitStrings[2]);	
					int packNumber = Convert.ToInt32(splitStrings[3]);
					gameController.OnMultiPlayerGameStartMessage(gamePingNumber, levelNumber, packNumber);
				}
				
				break;
			case MessageType.kGameCompletedMessage:					
				
				if (splitStrings.Length == 3) {
					int gamePingNumber = Convert.ToInt32(splitStrings[1]);
					// Parsed with the invariant culture to match GetGameCompletedMessage, so peers
					// using different locales agree on the decimal point.
					float secondsTaken = (float)Convert.ToDouble(splitStrings[2], CultureInfo.InvariantCulture);	
					gameController.OnMultiPlayerGameCompletedMessage(gamePingNumber, secondsTaken);
				}
				
				break;
			case MessageType.kGameProgressStatusMessage:					
				
				if (splitStrings.Length == 3) {
					int gamePingNumber = Convert.ToInt32(splitStrings[1]);
					int progress = Convert.ToInt32(splitStrings[2]);	
					gameController.OnMultiPlayerGameProgressStatusMessage(gamePingNumber, progress);
				}
				
				break;			
			}
		}		
	}
	
	
}
