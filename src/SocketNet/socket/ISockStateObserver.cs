namespace SocketNet.socket
{
    // 소켓 상태 관찰자
    public interface ISockStateObserver
    {
        void OnSockConnected();
        void OnSockClosed();
    }
}
