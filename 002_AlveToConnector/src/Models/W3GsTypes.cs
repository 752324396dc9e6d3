#region

#endregion

namespace AlveTo.Connector.Models
{
    /// <summary>
    /// Message codes under the 0xF7 header. The values are wire codes, so each must match exactly
    /// what the peer sends; the list is not in numeric order, as CysalixPluginData 0x4C comes
    /// after ChatChannel 0x59.
    /// </summary>
    public enum W3GsTypes : byte
    {
        PingFromHost = 0x01,
        SlotInfoJoin = 0x04,
        RejectJoin = 0x05,
        PlayerInfo = 0x06,
        PlayerLeaveOthers = 0x07,
        GameLoadedOthers = 0x08,
        SlotInfo = 0x09,
        CountdownStart = 0x0A,
        CountdownEnd = 0x0B,
        IncomingAction = 0x0C,
        ChatFromHost = 0x0F,
        StartLag = 0x10,
        StopLag = 0x11,
        HostKickPlayer = 0x1C,
        ReqJoin = 0x1E,
        LeaveGame = 0x21,
        GameLoadedSelf = 0x23,
        OutgoingAction = 0x26,
        OutgoingKeepAlive = 0x27,
        ChatToHost = 0x28,
        DropReq = 0x29,
        SearchGame = 0x2F,
        GameInfo = 0x30,
        CreateGame = 0x31,
        RefreshGame = 0x32,
        DecreateGame = 0x33,
        ChatOthers = 0x34,
        PingFromOthers = 0x35,
        PongToOthers = 0x36,
        MapCheck = 0x3D,
        StartDownload = 0x3F,
        MapSize = 0x42,
        MapPart = 0x43,
        MapPartOk = 0x44,
        MapPartNotOk = 0x45,
        PongToHost = 0x46,
        IncomingAction2 = 0x48,
        ChatChannel = 0x59,
        CysalixPluginData = 0x4C,
        // Sent by a Reforged client in its lobby.
        ReforgedLobbyState = 0x5A,
    }
}
