/*
 * Connects a QR scanner to the friend-add popup. SetDevice stores the popup and subscribes to the
 * scan event when a controller is set. Each finished scan passes its text to FinishScan, and the
 * Escape key cancels the scan.
 */
using UnityEngine;

public class Device : Context {
	public QRCodeDecodeController QRDController = null;
	private FriendAddPopup popup;
    
    public void SetDevice(FriendAddPopup pop){
        popup = pop;
        if (QRDController != null)
        {
            QRDController.onQRScanFinished += qrScanFinished;
        }
    }
    
    void qrScanFinished(string dataText)
    {
        print("qrScanFinished : " + dataText);
        popup.FinishScan(dataText);
    }
    
    // Update is called per frame
    void Update () 
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            popup.CancleScan();
        }
    }
}
