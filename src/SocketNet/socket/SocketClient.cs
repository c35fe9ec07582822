/*
 * Keeps a TCP connection to one IPv4 endpoint and moves bytes between it and two ring buffers.
 * Connect starts a background loop that dials, waits up to one second for ConnectCallback, and
 * replaces the socket on timeout. A successful connect starts a receive chain that appends
 * incoming chunks to the shared receive buffer, and a send thread that drains the send buffer
 * every 10 ms. Send serialises a struct into the send buffer behind a two-byte length. The state
 * object doubles as the lock shared by Send, LoopSendMessage and InitSocket. Initial must run
 * before Connect, as it sets the endpoint and the send buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Collections;

namespace SocketNet.socket
{
    // Server 와 연결하는 Client Class
    public class SocketClient
    {
        /// <summary>
        /// 연결 안될 시 대기 시간
        /// </summary>
        ManualResetEvent TimeoutObject = new ManualResetEvent(false);
        /// <summary>
        /// 소켓 연결 정보
        /// </summary>
        bool IsConnectionSuccessful = false;

        private Socket socket;
        /// <summary>
        /// True from a successful EndConnect until InitSocket; the connect loop uses it to know the
        /// current socket has been used, and Send and LoopSendMessage require it.
        /// </summary>
        private bool isConnect;
        private object connectlock = new object();

        /// <summary>
        /// One instance serves every BeginReceive, which works because ReceiveSocket re-arms only
        /// after the previous callback has finished.
        /// </summary>
        private StateObject state = new StateObject();

        private RingBuffer m_recvBuffer;                                    // 수신 버퍼
        private RingBuffer m_sendBuffer;                                    // 송신 버퍼

        private string m_sIP;                                               // 소켓 IP
        private int m_nPort;                                                // 소켓 Port 

        private Thread receiveThread;
        private Thread sendThread;
        private Thread conThread;

        private bool bRelease = false;

        private byte[] m_msgSendCache = new byte[4096];                     // 송신 패킷 버퍼
        /// <summary>
        /// Sized to the same 10240 bytes as the send ring buffer created in Initial.
        /// </summary>
        private byte[] m_SendCache = new byte[10240];                       // 송신 버퍼 길이

        private System.Net.IPEndPoint m_endpoint;

        public class StateObject
        {
            public Socket worksocket = null;
            public const int BufferSize = 4096;
            public byte[] buffer = new byte[BufferSize];
        }
        //송신 버퍼 크기
        private int m_nSendBufferSize = 10240;

        // 소켓 데이터 버퍼
        private System.Collections.ArrayList sendListDataPool = System.Collections.ArrayList.Synchronized(new ArrayList());
        //실행여부;
        private bool m_bFirstConned = true;
        private object m_FirstConnetSend;

        //관찰자 패턴
        private ISockStateObserver m_StateObserver;
        public int ConectNum = 0;
        public SocketClient(ISockStateObserver observer)
        {
            m_StateObserver = observer;
            // Created in the constructor so the connect loop has a socket to dial; Initial does
            // not create one.
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
        }

        public void Release()
        {
            // The connect loop sees this flag on its next pass and ends.
            bRelease = true;
            socket.Close();
        }

        public void Initial(RingBuffer recvBuffer, string sIP, int nPort)
        {
            m_recvBuffer = recvBuffer;
            m_sendBuffer = new RingBuffer(m_nSendBufferSize);

            m_sIP = sIP;
            m_nPort = nPort;
            // IPAddress.Parse accepts only an address literal and throws FormatException for
            // anything else, host names included.
            System.Net.IPAddress p = System.Net.IPAddress.Parse(m_sIP);
            m_endpoint = new System.Net.IPEndPoint(p, m_nPort);
        }

        //------------------------------------------------------------------------------
        // Name: Connect() 
        // Desc: 서버에 연결을 시도한다.
        //------------------------------------------------------------------------------
        public void Connect()
        {
            AsyncConnect();
        }

        //------------------------------------------------------------------------------
        // Name: InitSocket() 
        // Desc: 소켓을 닫고 새로 생성한다.
        //------------------------------------------------------------------------------
        public void InitSocket()
        {
            // Raises OnSockClosed every time, so while the server is unreachable onClose fires
            // after each timed-out attempt, about every 1.5 s (1000 ms wait plus 500 ms sleep).
            socket.Close();
            m_StateObserver.OnSockClosed();
            // Taken on state, the lock Send and LoopSendMessage hold while touching the send
            // buffer.
            lock (state)
            {
                isConnect = false;
            }
            // A fresh socket is needed because a closed socket cannot connect again.
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
        }

        //------------------------------------------------------------------------------
        // Name: AsyncConnect() 
        // Desc: 서버 연결 쓰레드 시작
        //------------------------------------------------------------------------------
        private void AsyncConnect()
        {
            // A background thread does not keep the process alive on exit.
            conThread = new Thread(SockAsyncConnect);
            conThread.IsBackground = true;
            conThread.Start();
        }

        //------------------------------------------------------------------------------
        // Name: SockAsyncConnect() 
        // Desc: 서버 연결
        //------------------------------------------------------------------------------
        private void SockAsyncConnect()
        {
            while (!bRelease)
            {
                if (socket != null && !socket.Connected)
                {
                    // Reset before dialing so a Set left over from an earlier attempt cannot
                    // satisfy this wait.
                    TimeoutObject.Reset();
                    // A socket that was connected cannot dial again, so a dropped one is replaced.
                    if (isConnect)
                        InitSocket();
   
                    // The socket is passed as state so the callback ends the connect on the socket
                    // that started it, even if the field is replaced meanwhile.
                    socket.BeginConnect(m_endpoint, new AsyncCallback(ConnectCallback), socket);

                    // The event is set by ConnectCallback's finally on success and failure alike;
                    // only silence for 1000 ms counts as a timeout.
                    if (TimeoutObject.WaitOne(1000, false))
                    {
                        if (IsConnectionSuccessful == true)
                        {
                        }
                    }
                    else
                    {
                        InitSocket();
                    }
                }
                // Runs while connected too, so a dropped connection is noticed within about half a
                // second.
                Thread.Sleep(500);
            }
        }

        //------------------------------------------------------------------------------
        // Name: Callback 
        // Desc: 서버 연결 콜백
        //------------------------------------------------------------------------------
        private void ConnectCallback(IAsyncResult asyncConnect)
        {
            try
            {
                // Cleared first so a throwing EndConnect leaves it false.
                IsConnectionSuccessful = false;

                ((Socket)asyncConnect.AsyncState).EndConnect(asyncConnect);

                lock (connectlock)
                {
                    isConnect = true;
                }

                if(isConnect == true)
                {
                    IsConnectionSuccessful = true;
                }
                // The receive thread only issues the first BeginReceive and ends; later receives
                // run on callbacks. The observer is told of the connection only after both threads
                // start, and a refused connect is swallowed without notifying it.
                receiveThread = new Thread(ReceiveSocket);
                receiveThread.IsBackground = true;
                receiveThread.Start();

                sendThread = new Thread(LoopSendMessage);
                sendThread.IsBackground = true;
                sendThread.Start();

                // 서버 연결 로그
                m_StateObserver.OnSockConnected();
            }
            catch (Exception)
            { 
                
            }
            finally
            {
                TimeoutObject.Set();
            }
        }

        //------------------------------------------------------------------------------
        // Name: ReceiveSocket() 
        // Desc: 수신 Thread 시작
        //------------------------------------------------------------------------------
        private void ReceiveSocket()
        {
            // Also the re-arm point called from ReceiveCallBack after each chunk.
            if (!socket.Connected)
                return;
            try
            {
                // Records the socket being read so the callback ends the receive on it even if
                // InitSocket replaces the field.
                state.worksocket = socket;
                //존재하지 않을 수도 있을수도 
                if (socket != null && socket.Connected == true)
                    socket.BeginReceive(state.buffer, 0, state.buffer.Length, 0, new AsyncCallback(ReceiveCallBack), state);
            }
            catch (Exception)
            {
            }
        }


        //------------------------------------------------------------------------------
        // Name: ReceiveCallBack() 
        // Desc: 수신 Callback
        //------------------------------------------------------------------------------
        private void ReceiveCallBack(IAsyncResult ar)
        {
            // receive 하고있었던 state객체를 가져옴
            StateObject so = (StateObject)(ar.AsyncState);
            Socket client = so.worksocket;
            try
            {
                // Throws once the socket is closed; the exception is swallowed and the receive
                // chain ends.
                int bytesRead = client.EndReceive(ar);

                // Zero bytes means the peer closed the connection: receiving is not re-armed, and
                // the socket is closed so that the connect loop dials again.
                if (bytesRead > 0)
                {
                    // Appended to the buffer SockUtility parses, in arrival order because the next
                    // receive starts only after this write.
                    m_recvBuffer.Write(so.buffer, bytesRead);

                    ReceiveSocket();
                }
                else
                    client.Close();
            }
            catch (Exception)
            {
            }
        }

        //------------------------------------------------------------------------------
        // Name: LoopSendMessage() 
        // Desc: 버퍼에 있는 패킷 Send
        //------------------------------------------------------------------------------
        private void LoopSendMessage()
        {
            // Ends once the socket disconnects; the next successful connect starts a new send
            // thread.
            while (socket != null && socket.Connected)
            {
                if (socket != null && socket.Connected && isConnect == true)
                {
                    // Send writes header and body under this same lock, so a drain always sees
                    // whole packets.
                    lock (state)
                    {
                        if (m_sendBuffer.DataSize > 0)
                        {
                            // Bytes are dequeued only after SendMessage returns, and SendMessage
                            // swallows errors, so a failed write still removes them.
                            int nSendByte = m_sendBuffer.ReadSequentialData(m_SendCache);
                            SendMessage(m_SendCache, nSendByte);
                            m_sendBuffer.DequeueData(nSendByte);
                        }
                    }
                    Thread.Sleep(10);
                }
            }
        }

        public void Send(object obj)
        {
            // Outside a live connection the object is dropped without notice.
            if (socket != null && socket.Connected && isConnect == true)
            {
                lock (state)
                {
                    // struct를 byte 배열로 변환한다
                    int size = Marshal.SizeOf(obj);
                    CommonFunc.StructToBytes(obj, m_msgSendCache, size);

                    // send packet
                    byte[] size_buf = BitConverter.GetBytes(size);
                    // On a little-endian machine a 12-byte struct gives {12,0,0,0}, and the first
                    // two bytes form the header ParseAPacket reads with ToUInt16.
                    m_sendBuffer.Write(size_buf, 2);
                    m_sendBuffer.Write(m_msgSendCache,size);
                }
            }
        }
         // <summary> 
        // 메시지 보내기
        // </summary>
        public void SendMessage(byte[] buffer, int size)
        {
            if (!socket.Connected)
                return;

            try
            {
                // A blocking send; exceptions are ignored, so a failed write loses those bytes
                // silently.
                socket.Send(buffer, size, SocketFlags.None);
            }
            catch
            {

            }
        }

        //------------------------------------------------------------------------------
        // Name: SendCallback() 
        // Desc: 송신 콜백
        //------------------------------------------------------------------------------
        private void SendCallback(IAsyncResult asyncConnect)
        {

        }

        //------------------------------------------------------------------------------
        // Name: Closed() 
        // Desc: 소켓 연결 종료
        //------------------------------------------------------------------------------
        public void Closed()
        {
            // Shutdown runs only for a connected socket. The socket is closed and the field cleared
            // either way.
            if (socket != null && socket.Connected)
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            socket?.Close();
            // With the field null, the connect loop stops dialing and the send loop exits; the
            // observer is not notified here.
            socket = null;
        }
    }
}
