/*
 * Sits between game code and SocketClient: incoming bytes land in a RingBuffer owned here and
 * written by SocketClient, and ParsePackets drains it into handlers keyed by category and
 * protocol. Connection events reach this class through ISockStateObserver and are forwarded to the
 * onConnect and onClose delegates. The expected order is construct, Initial, ConnectServer, then
 * call ParsePackets repeatedly; handlers run on whichever thread calls ParsePackets, while
 * onConnect and onClose run on SocketClient's threads.
 */
using System;
using System.Collections.Generic;

namespace SocketNet.socket
{
    public class SockUtility : ISockStateObserver
    {
        public delegate void HandleConnected();
        public delegate void HandleClosed();

        /// <summary>
        /// Set only by Initial; Release, ConectNum, ConnectServer, ReConnectServer and Send throw
        /// NullReferenceException before that.
        /// </summary>
        protected SocketClient m_sock;                                              // Sokete 객체

        private RingBuffer m_recvBuffer;                                            // 수신 버퍼
        /// <summary>
        /// Holds one packet's payload at a time; ParseAPacket replaces it with a larger array when
        /// a packet exceeds its length.
        /// </summary>
        private byte[] m_msgBuffer = new byte[4096];                                // 수신 패킷 버퍼

        public HandleConnected onConnect;                                           // 연결 콜백함수
        public HandleClosed onClose;                                                // 연결 종료 콜백함수

        public delegate void HandleRecvPacket(byte[] buffer, int size);

        private Dictionary<ushort, HandleRecvPacket> m_PacketCallBacks = new Dictionary<ushort, HandleRecvPacket>();

        public SockUtility(int recvBufferSize)
        {
            m_recvBuffer = new RingBuffer(recvBufferSize);
        }

        public void Release()
        {
            m_sock.Release();
        }

        public void Initial(string sIP, int nPort)
        {
            // Passing this as the observer routes the socket's connect and close events to
            // OnSockConnected and OnSockClosed.
            m_sock = new SocketClient(this);
            m_sock.Initial(m_recvBuffer, sIP, nPort);
        }

        public int ConectNum()
        {
            return m_sock.ConectNum;
        }
        public void ConnectServer()
        {
            m_sock.Connect();
        }

        public void ReConnectServer()
        {
            // Closes and replaces the socket without starting a new connect loop; the loop started
            // by ConnectServer dials the new socket on its next pass.
            m_sock.InitSocket();
        }

        //------------------------------------------------------------------------------
        // Name: RegisterCallbackFunc()
        // Desc: 패킷 핸들러를 등록
        //------------------------------------------------------------------------------
        public void RegisterCallbackFunc(ushort key, HandleRecvPacket func)
        {
            // Dictionary.Add throws ArgumentException if the key is already registered, so a
            // handler must be unregistered before it can be replaced.
            m_PacketCallBacks.Add(key, func);
        }
        public void RegisterCallbackFunc(byte byCategory, byte byProtocol, HandleRecvPacket func)
        {
            ushort key = CommonFunc.MAKEWORD(byCategory, byProtocol);
            m_PacketCallBacks.Add(key, func);
        }

        public bool UnregisterCallbackFunc(ushort key)
        {
             return m_PacketCallBacks.Remove(key);
        }

        // <summary> 
        // 메시지 보내기
        // </summary>
        public bool Send(object obj)
        {
            // Returns true whether or not SocketClient queued the object; it drops it when not
            // connected.
            m_sock.Send(obj);
            return true;
        }

        //------------------------------------------------------------------------------
        // Name: ParseAPacket()
        // Desc: 한 패킷을 파싱한다
        //------------------------------------------------------------------------------
        protected bool ParseAPacket()
        {
            if (m_recvBuffer == null)
                return false;

            // 패킷 크기만큼 읽어 들인다
            if (!m_recvBuffer.Peek(m_msgBuffer, 2))
            {
                return false;
            }

            byte byCategory;
            byte byProtocol;

            // 패킷 크기
            int nSize = BitConverter.ToUInt16(m_msgBuffer, 0);
            // The length field counts only the payload, so a header of 10 needs 12 buffered bytes;
            // otherwise the packet stays buffered for a later call.
            if (m_recvBuffer.DataSize < (2 + nSize))
            {
                return false;
            }

            // 패킷 버퍼가 작으면 늘려준다
            if (nSize > m_msgBuffer.Length)
            {
                // The array only grows, so after a 6000-byte packet every later packet reuses the
                // 6000-byte array.
                m_msgBuffer = new byte[nSize];
            }

            // 패킷 크기 빼주기
            if (!m_recvBuffer.Read(m_msgBuffer, 2))
            {
                return false;
            }

            // 패킷 데이터 가져오기
            if (!m_recvBuffer.Read(m_msgBuffer, nSize))
            {
                return false;
            }

            // The header has already been read out, so the payload starts at index 0 and its first
            // two bytes select the handler.
            byCategory = m_msgBuffer[0];
            byProtocol = m_msgBuffer[1];

            // 패킷 Callback 함수 찾기
            HandleRecvPacket func;
            ushort key = CommonFunc.MAKEWORD(byCategory, byProtocol);

            // 패킷 callback 호출
            if (m_PacketCallBacks.TryGetValue(key, out func))
            {
                // The handler gets the shared buffer, valid only up to nSize and overwritten by
                // the next packet. Packets with no registered handler are still consumed and
                // dropped.
                func(m_msgBuffer, nSize);
            }
            return true;
        }

        //------------------------------------------------------------------------------
        // Name: ParsePackets()
        // Desc: 최대 nMaxPacks 개수 만큼 패킷을 파싱한다. (-1이면 모두 파싱)
        //------------------------------------------------------------------------------
        public void ParsePackets(int nMaxPacks = -1)
        {
            int i = 0;
            // The post-increment caps the count: with nMaxPacks 3 the loop runs for i = 0, 1 and
            // 2, so at most 3 packets. With -1 it runs until a packet is incomplete; 0 or other
            // negatives parse nothing.
            while (nMaxPacks == -1 || (i++) < nMaxPacks)
            {
                if (!ParseAPacket())
                    break;
            }
        }

        //------------------------------------------------------------------------------
        // Name: OnSockConnected()
        // Desc: 소켓 연걸 완료시 콜백
        //------------------------------------------------------------------------------
        public void OnSockConnected()
        {
            // Called from SocketClient's connect callback thread, not the game thread.
            if (onConnect != null)
            {
                onConnect();
            }
        }

        //------------------------------------------------------------------------------
        // Name: OnSockClosed()
        // Desc: 소켓 종료시 콜백
        //------------------------------------------------------------------------------
        public void OnSockClosed()
        {
            if (onClose != null)
            {
                onClose();
            }
        }
    }
}
