using UnityEngine;

public class levelDA : MonoBehaviour {

    // the local message id to play
    public FinesMessagesDataBase.MessageIndecator messageID;

    // Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void ToDestroy(){
       
    }

    public void showLevelMessage(FinesMessagesDataBase.eMessageType mt){
        // An Id of 0 is turned into 1 before the message is shown.
        if(messageID.Id == 0) messageID.Id = 1;

        messageID.type = mt;

        messageShowSystem.ShowMessage(1, 1, null, null, messageID);

    }


}
