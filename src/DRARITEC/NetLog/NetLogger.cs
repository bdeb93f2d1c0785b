/*
 * Forwards Unity console messages to a remote log server over TCP. Awake connects and performs a
 * hello handshake, and only after both succeed does it subscribe to logMessageReceived. ConsoleLog
 * buffers formatted lines, and Update writes them once per frame. A connection failure leaves
 * _client null, which makes Update do nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.NetLog
{
    public class NetLogger : MonoBehaviour
    {
        private SocketClient _client;
        
        [SerializeField]
        private String _host = "localhost";
        
        [SerializeField]
        private Int32 _port = 9000;
        
        [SerializeField]
        private Boolean _sendCallStack = true;

        private List<String> _logStrings = new List<string>();

        public void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _client = new SocketClient(_host, _port);           
            try
            {
                _client.Connect();
            }
            catch (Exception e)
            {
                Debug.LogWarning("Can't connect to " + _host + ":" + _port + " : " + e);
                _client = null;
                // Returning before subscribing means no messages are buffered when the server
                // can't be reached.
                return;
            }
            
            if (!SayHello())
            {
                try { _client.Dispose(); } catch { }
                _client = null;
                return;
            }
                        
            Application.logMessageReceived += ConsoleLog;
        }
        
        public void OnDestroy()
        {
            Disconnect();
        }

        /// <summary>
        /// Sends eight strings, flushes, then blocks in ReadString until the server answers. Only
        /// the reply "ready" counts as success, and an IOException yields false.
        /// </summary>
        private Boolean SayHello()
        {
            try
            {
                _client.WriteString("hello");
                _client.WriteString(Application.bundleIdentifier);
                _client.WriteString(Application.version);
                _client.WriteString(SystemInfo.deviceName);
                _client.WriteString(SystemInfo.deviceModel);
                _client.WriteString(SystemInfo.deviceType.ToString());
                _client.WriteString("none");
                _client.WriteString("none");
                _client.Flush();
                return _client.ReadString() == "ready";
            }
            catch (IOException)
            {
                return false;
            }
        }        

        public void Update()
        {
            if (_client == null) return;
            // Each buffered line is written and flushed on its own; at the first IOException the
            // connection is dropped and the rest of the batch is abandoned.
            foreach (var logstr in _logStrings)
            {
                try
                {
                    _client.WriteString(logstr);
                    _client.Flush();
                }
                catch (IOException)
                {
                    Disconnect();
                    break;
                }
            }
            // The buffer is cleared even after a failure, so unsent lines are discarded rather
            // than retried.
            _logStrings.Clear();
        }

        private void Disconnect()
        {
            // Unsubscribing first stops ConsoleLog from buffering lines that will not be sent;
            // errors from Dispose are ignored.
            Application.logMessageReceived -= ConsoleLog;
            try
            {
                if (_client != null)
                    _client.Dispose();
            }
            catch { }
            _client = null;
        }
       
        private void ConsoleLog(string logString, string stackTrace, LogType type)
        {
            if (_sendCallStack)
            {
                // The prefix is the first letter of the LogType name, such as [W] for Warning;
                // Error and Exception both become [E].
                _logStrings.Add("[" + type.ToString()[0] + "] " + logString + "\n" + stackTrace);
            }
            else
            {
                _logStrings.Add("[" + type.ToString()[0] + "] " + logString);
            }
        }
        

    }
}
