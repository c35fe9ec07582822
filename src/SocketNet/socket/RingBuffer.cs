/*
 * A fixed-capacity byte queue: the data starts at m_head and runs for m_size bytes, wrapping past
 * the end of m_buffer. Write appends at the tail, Peek copies from the head, and DequeueData drops
 * bytes. Read does Peek and then DequeueData inside one lock, so no other thread can run between
 * them. C# locks are re-entrant, so the nested locks do not block.
 */
using System;

namespace SocketNet.socket
{
    // 고정 크기 바이트 링 버퍼. 수신 Thread가 쓰고 메인 Thread가 읽는다.
    public class RingBuffer
    {
        private byte[] m_buffer;
        private int m_head;                                                 // 읽기 위치
        private int m_size;                                                 // 데이터 크기
        private object m_lock = new object();

        public RingBuffer(int size)
        {
            m_buffer = new byte[size];
        }

        public int DataSize
        {
            get { lock (m_lock) { return m_size; } }
        }

        // 공간이 부족하면 쓰지 않는다
        public bool Write(byte[] data, int size)
        {
            lock (m_lock)
            {
                if (size > m_buffer.Length - m_size)
                    return false;
                int tail = (m_head + m_size) % m_buffer.Length;
                // Example: capacity 8, head 6 and size 1 give tail 7; writing 3 bytes puts 1 byte
                // at index 7 and 2 bytes at indexes 0 and 1.
                int first = Math.Min(size, m_buffer.Length - tail);
                Array.Copy(data, 0, m_buffer, tail, first);
                Array.Copy(data, first, m_buffer, 0, size - first);
                m_size += size;
                return true;
            }
        }

        // 제거하지 않고 size 바이트를 복사한다
        public bool Peek(byte[] data, int size)
        {
            lock (m_lock)
            {
                // Fails without copying anything if fewer than size bytes are held or if data is
                // too small.
                if (size > m_size || size > data.Length)
                    return false;
                int first = Math.Min(size, m_buffer.Length - m_head);
                Array.Copy(m_buffer, m_head, data, 0, first);
                Array.Copy(m_buffer, 0, data, first, size - first);
                return true;
            }
        }

        public bool Read(byte[] data, int size)
        {
            lock (m_lock)
            {
                if (!Peek(data, size))
                    return false;
                DequeueData(size);
                return true;
            }
        }

        // 제거하지 않고 버퍼에 들어가는 만큼 복사한다
        public int ReadSequentialData(byte[] data)
        {
            lock (m_lock)
            {
                int size = Math.Min(m_size, data.Length);
                Peek(data, size);
                return size;
            }
        }

        public void DequeueData(int size)
        {
            lock (m_lock)
            {
                // Clamped, so asking for more bytes than are held empties the buffer.
                size = Math.Min(size, m_size);
                m_head = (m_head + size) % m_buffer.Length;
                m_size -= size;
            }
        }
    }
}
