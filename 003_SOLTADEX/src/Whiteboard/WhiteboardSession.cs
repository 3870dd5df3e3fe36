/*
 * Declares a whiteboard session that raises WorkResponded for commands sent from this side to
 * everyone. It also offers entry points to start a work and send page data by mark and index. The
 * list of Information and the three state objects are held per session.
 */
using System.Collections.Generic;

using SOLTADEX.Engine.Paint.Application;
using SOLTADEX.Engine.Paint.FileProcess;
using SOLTADEX.Communication.Plus.Application;
using SOLTADEX.Communication;
using ESBasic.Helpers;
using ESBasic;
using SOLTADEX.Engine.Paint.Messages;
using ESBasic.Loggers;

namespace Whiteboard
{
    //白板命令广播
    internal class WhiteboardSession
    {
        private List<Information> informations;
        private object workState, deviceState, sendState;

        /// <summary>
        /// Subscribers receive each ResponseWorkContract that this side broadcasts.
        /// </summary>
        public event ESBasic.CbGeneric<SOLTADEX.Engine.Paint.Messages.ResponseWorkContract> WorkResponded;  //从自己发给所有人的白板命令

        /// <summary>
        /// The broadcast type passed in is not stored.
        /// </summary>
        public WhiteboardSession(SOLTADEX.Engine.Paint.Messages.WBBroadcastTypes dct)
        {
        }

        //白板文件广播
        #region 大文件传输的命令收发

        public void StartWork(IWork itsWork, SOLTADEX.Engine.Paint.Application.WorkSpaceDevice authWSDevice)
        {
        }

        /// <summary>
        /// Page data is addressed by a mark string plus an index, and no work is passed in.
        /// </summary>
        public void SendPageData(string mark, int index, byte[] data)
        {
        }

        /// <summary>
        /// Unlike SendPageData, this one takes the work that the data belongs to.
        /// </summary>
        private void SendWorkData(IWork itsWork, string mark, int index, byte[] data)
        {
        }

        #endregion
    }
}
