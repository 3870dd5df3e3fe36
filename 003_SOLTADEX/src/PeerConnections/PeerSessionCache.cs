/*
 * Keeps one direct peer session per user ID, each created from a template session and tracked in a
 * keyed manager. Initialize must supply the local public IP, the template and the logger before
 * ConnectToPeer or the interruption handler use them. ConnectToPeer picks endpoints and calls
 * TryConnect, which either stores a connected session and raises PeerConnected or disposes it.
 * Dropped links are found and removed by OnConnectionInterrupted, which raises PeerDisconnected.
 * The other methods look up the session by user ID and do nothing, or return null, when there is
 * none.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ESBasic;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Loggers;
using ESBasic.Helpers;
using SOLTADEX.Communication.Plus.Application.P2PSession;
using SOLTADEX.Communication.Basic;
using af;
using hmt9A9yT5YijVykbAW;

namespace PeerConnections
{
    internal class PeerSessionCache
    {
        private string localPublicIP;//Local Address 
        private PeerSession sessionTemplate;
        private ObjectManager<string, PeerSession> sessionManager = new ObjectManager<string, PeerSession>();//UserID, BridgeP2P

        private IAgileLogger logger;//Logging
        public PeerSessionCache()
        {
            // Empty handlers let the events be raised without null checks.
            PeerConnected += delegate { };
            PeerDisconnected += delegate { };
        }
       
        //UserID, IPEndPoint
        public event CbGeneric<string, IPEndPoint> PeerConnected;
        //UserID
        public event CbGeneric<string> PeerDisconnected;        

        public void Initialize(string localIP, PeerSession template, IAgileLogger agileLogger)
        {
            localPublicIP = localIP;
            sessionTemplate = template;
            logger = agileLogger;
        }


        public void Stop()
        {
            this.DisposeAllSessions();
        }

        //Connect to the specified user's ServerP2P
        public void ConnectToPeer(UserAddressInfo address)
        {
            // A user who already has a session is not reconnected.
            if (this.sessionManager.Contains(address.UserID))
            {
                return;
            }

            //  If the address is a local address, directly connect to the private address
            if (address.P2PAddress.PublicIP == this.localPublicIP)
            {
                this.TryConnect(address.UserID, new AgileIPE(address.P2PAddress.PrivateIP, address.P2PAddress.PrivateTcpPort));
            }
            else
            {
                //First connect with PublicIP, if fail connect with PrivateIP
                this.TryConnect(address.UserID, new AgileIPE(address.P2PAddress.PublicIP, address.P2PAddress.PublicTcpPort));
                // TryConnect reports failure only by not adding the session, so membership decides
                // whether the private endpoint is tried.
                if (!this.sessionManager.Contains(address.UserID))
                {
                    this.TryConnect(address.UserID, new AgileIPE(address.P2PAddress.PrivateIP, address.P2PAddress.PrivateTcpPort));
                }
            }
        }

        private void TryConnect(string userID, AgileIPE endPoint)
        {         
            // The new session is built from the template's contract format style, then takes the
            // template's properties below.
            PeerSession bClient = ktmw8NN3TrjSrGdeFff.lHqG1DNsBUElSIeso9a.kl2ZhsDGH(this.sessionTemplate.ContractFormatStyle);           
            try
            {
                ReflectionHelper.CopyProperty(this.sessionTemplate, bClient);
                // The copied address and port are cleared, so only ServerIPEndPoint decides where
                // this session connects.
                bClient.IPAddress = null;
                bClient.Port = 0;             
                bClient.ServerIPEndPoint = endPoint;                                 
                bClient.AutoReconnect = false;
                bClient.Initialize();

                bClient.ConnectionInterrupted += new CbGeneric(this.OnConnectionInterrupted);//Needn't remove
                
                // The session is added before PeerConnected is raised; if Initialize or a
                // PeerConnected handler throws, the catch removes it again and disposes it.
                this.sessionManager.Add(userID, bClient);
                this.PeerConnected(userID, bClient.ServerIPEndPoint.IPEndPoint);
            }
            catch (Exception )
            {
                // Removes only this exact instance, so a different session already stored for the
                // user is left alone.
                if (this.sessionManager.Get(userID) == bClient)
                {
                    this.sessionManager.Remove(userID);
                }
                bClient.Dispose();
            }
        }
        
        //Sometimes the client-to-client connection may be interrupt, need to remove the connection.
        private void OnConnectionInterrupted()
        {
            try
            {
                // The handler gets no argument, so every session is scanned and each disconnected
                // one collected; removals and events follow in separate passes, so handlers run
                // only after all dead sessions are gone.
                List<string> tList = new List<string>();

                foreach (string userID in this.sessionManager.GetKeyList())
                {
                    PeerSession client = this.sessionManager.Get(userID);
                    if (client != null && !client.Connected)
                    {
                        tList.Add(userID);
                    }
                }

                foreach (string userID in tList)
                {
                    this.sessionManager.Remove(userID);
                }

                foreach (string userID in tList)
                {
                    this.PeerDisconnected(userID);
                }
            }
            catch (Exception err)
            {
                logger.Log(err, ResourceStrings.ev("TwBNAEMAUwAuAEMAbwBtAG0AdQBuAGkAYwBhAHQAaQBvAG4ALgBQAGwAdQBzAC4AQQBwAHAAbABpAGMAYQB0AGkAbwBuAC4AUAAyAFAAUwBlAHMAcwBpAG8AbgAuAFAAYQBzAHMAaQB2AGUALgBUAGMAcAAuAE8AdQB0AEMAbwBuAG4AZQBjAHQAaQBvAG4ATQBhAG4AYQBnAGUAcgAuAG4AZQB3AEUAbgBnAGkAbgBlAF8AQwBvAG4AbgBlAGMAdABpAG8AbgBJAG4AdABlAHIAcgB1AHAAdABlAGQA"), ErrorLevel.Standard);
            }
        }
        //Disconnect the specified user's ServerP2P
        public void DisconnectPeer(string userID)
        {
            PeerSession session = this.sessionManager.Get(userID);
            if (session != null)
            {
                // Unlike the interruption path, the session is disposed here before it is removed
                // and the event is raised.
                session.Dispose();
                this.sessionManager.Remove(userID);
                this.PeerDisconnected(userID);
            }
        }

        //Close all the ServerP2Ps
        public void DisposeAllSessions()
        {
            // Sessions are disposed and cleared without raising PeerDisconnected.
            foreach (PeerSession bridgeClient in this.sessionManager.GetAll())
            {
                bridgeClient.Dispose();
            }
            this.sessionManager.Clear();
        }

        public void Reset()
        {
        }


        public bool HasSession(string userID)
        {
            return this.sessionManager.Contains(userID);
        }

        public void CommitMessage(string userID, CacheValue message, bool checkChannel, ActionTypeOnChannelIsBusy actionType)
        {
            PeerSession session = sessionManager.Get(userID);
            if (session != null)
            {
                // A message for a user with no session is dropped with no error.
                session.CommitMessageToServer(message, checkChannel, actionType);
            }

        }
       
        public bool? IsChannelBusy(string userID)
        {
            PeerSession session = sessionManager.Get(userID);
            if (session == null)
            {
                // Null means there is no session, which differs from a session whose channel is
                // not busy.
                return null;
            }
            return session.ChannelIsBusy;
        }
    }
}
