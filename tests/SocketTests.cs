/*
 * Drives SockUtility and SocketClient against a TcpListener on loopback. It checks the frame
 * written for a struct, and that incoming bytes reach a handler only once a whole packet has
 * arrived. It also follows the connect and close counters across a reconnect, a server close and a
 * reset. Wait polls a condition every 10 ms, up to 500 times.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using SocketNet.socket;
using Xunit;

/// <summary>TCP packets through SockUtility and SocketClient against a listener on 127.0.0.1.</summary>
public class SocketTests
{
    /// <summary>
    /// Pack = 1 removes padding, so Ping is 6 bytes: two bytes followed by an int.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct Ping
    {
        public byte category;
        public byte protocol;
        public int value;
    }

    static void Wait(Func<bool> condition)
    {
        for (int i = 0; i < 500 && !condition(); i++) Thread.Sleep(10);
        Assert.True(condition());
    }

    [Fact]
    public void StructsGoOutFramedAndWholePacketsComeBackToTheirHandlers()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var sock = new SockUtility(1024);
        int connects = 0, closes = 0;
        sock.onConnect = () => Interlocked.Increment(ref connects);
        sock.onClose = () => Interlocked.Increment(ref closes);
        sock.Initial("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        sock.ConnectServer();
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            Wait(() => connects == 1);
            NetworkStream stream = peer.GetStream();
            sock.Send(new Ping { category = 1, protocol = 2, value = 7 });
            var sent = new byte[8];
            for (int read = 0; read < 8;) read += stream.Read(sent, read, 8 - read);
            // The frame is a two-byte little-endian length of 6, followed by the six struct bytes
            // in field order.
            Assert.Equal(new byte[] { 6, 0, 1, 2, 7, 0, 0, 0 }, sent);

            int handled = 0, value = 0;
            // The handler reads the int at offset 2 and adds size × 100. The whole second packet
            // has body 1,2,5,0,0,0, so the result is 5 + 6 × 100 = 605.
            sock.RegisterCallbackFunc(1, 2, (buffer, size) => { handled++; value = BitConverter.ToInt32(buffer, 2) + size * 100; });
            // This write holds a full 3-byte packet with no handler, plus the length and first
            // body byte of the next packet.
            stream.Write(new byte[] { 3, 0, 9, 9, 9, 6, 0, 1 });
            Thread.Sleep(100);
            sock.ParsePackets();
            // The second packet is still incomplete, so nothing is dispatched.
            Assert.Equal(0, handled);
            stream.Write(new byte[] { 2, 5, 0, 0, 0 });
            Wait(() => { sock.ParsePackets(); return handled == 1; });
            Assert.Equal(605, value);
            // The pair (1,2) is already registered under the key MAKEWORD(1,2), so registering it
            // again throws ArgumentException.
            Assert.Throws<ArgumentException>(() => sock.RegisterCallbackFunc(CommonFunc.MAKEWORD(1, 2), (b, s) => { }));
        }
        // ReConnectServer counts one close and dials again.
        sock.ReConnectServer();
        Assert.Equal(1, closes);
        using (listener.AcceptTcpClient()) Wait(() => connects == 2);
        // The server closes the connection: the client is told and dials again.
        Wait(() => closes == 2);
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            Wait(() => connects == 3);
            // The connection drops: the client dials again on a fresh socket.
            peer.Client.LingerState = new LingerOption(true, 0);
        }
        using (listener.AcceptTcpClient()) Wait(() => connects == 4);
        Assert.Equal(3, closes);
        sock.Release();

        // A client closed while its connect loop and send thread run: they stop without a crash.
        var client = new SocketClient(sock);
        client.Initial(new RingBuffer(16), "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        client.Connect();
        using (listener.AcceptTcpClient())
        {
            Wait(() => connects == 5);
            client.Closed();
            // The pause gives the connect loop and the send thread time to stop while the accepted
            // socket is still open.
            Thread.Sleep(700);
        }
        listener.Stop();
    }
}
