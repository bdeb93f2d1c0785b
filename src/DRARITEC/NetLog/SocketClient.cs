/*
 * Wraps a TcpClient with a BinaryReader and a BinaryWriter over the same stream. Connect must
 * succeed before any read or write, since those fields stay null until then. Writes that throw
 * SocketException are logged along with the connection state and then rethrown.
 */
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

namespace DRARITEC.NetLog
{
    internal class SocketClient : IDisposable
    {
        private readonly String _host;
        private readonly Int32 _port;
        private TcpClient _tcpClient;
        private Stream _stream;
        private BinaryReader _reader;
        private BinaryWriter _writer;

        public SocketClient(String host, Int32 port)
        {
            _host = host;
            _port = port;
        }

        public Boolean Connected
        {
            get { return _tcpClient != null && _tcpClient.Connected; }
        }

        public void Dispose()
        {
            // The null checks let Dispose run before Connect or after a failed one.
            if (_stream != null) _stream.Dispose();
            
            if (_tcpClient != null) _tcpClient.Close();
        }

        /// <summary>
        /// Waits at most one second for the connection and throws TimeoutException otherwise; it
        /// returns true or throws, never false.
        /// </summary>
        public Boolean Connect()
        {
            Debug.Log("Connecting...");
            Debug.LogFormat("Address: {0}:{1}", _host, _port);
            _tcpClient = new TcpClient();
            var result = _tcpClient.BeginConnect(_host, _port, null, null);
            if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(1)))
            {
                throw new TimeoutException("Failed to connect");
            }
            // EndConnect rethrows any error from the connection attempt.
            _tcpClient.EndConnect(result);
            _stream  = _tcpClient.GetStream();
            _reader  = new BinaryReader(_stream);
            _writer  = new BinaryWriter(_stream);
            Debug.Log("Connection succeeded");
            return true;
        }

        public void WriteInt32(Int32 n)
        {
            try
            {
                _writer.Write(n);
            }
            catch (SocketException ex)
            {
                Debug.LogWarning(ex);
                Debug.Log("Connected: " + Connected);
                throw;
            }
        }

        public void WriteString(String str)
        {

            try
            {
                // BinaryWriter writes the string in UTF-8 with a length prefix, the format
                // BinaryReader.ReadString expects on the other side.
                _writer.Write(str);
            }
            catch (SocketException ex)
            {

                Debug.LogWarning(ex);
                Debug.Log("Connected: " + Connected);
                throw;
            }

        }

        public void WriteByte(Byte b)
        {
            try
            {
                _writer.Write(b);
            }
            catch (SocketException ex)
            {
                Debug.LogWarning(ex);
                Debug.Log("Connected: " + Connected);
                throw;
            }

        }

        /// <summary>
        /// Blocks until a full length-prefixed string arrives.
        /// </summary>
        public String ReadString()
        {
            return _reader.ReadString();
        }

        public Int32 ReadInt32()
        {
            return _reader.ReadInt32();
        }

        public Byte ReadByte()
        {
            return _reader.ReadByte();
        }

        public void Flush()
        {
            // Callers flush after their writes, as NetLogger does after each line.
            _writer.Flush();
        }
    }
}
