/*
 * Plain data pair of a recorded player's info and share-ride info.
 */
using UnityEngine;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using Galvivio;

public class ShareRidePlayer
{
    public RecordPlayerInfo playerInfo;
    public ShareRideInfo shareRideInfo;
    
}
