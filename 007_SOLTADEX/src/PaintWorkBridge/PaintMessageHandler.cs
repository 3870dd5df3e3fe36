/*
 * Connects a paint work model to the messaging layer in both directions. Initialize stores the
 * lookup, broadcaster and sender and subscribes to broadcasts, so it must run before any broadcast
 * or request is handled. Incoming broadcasts are filtered by code, matched to a work by group id,
 * decoded with the compact serializer and replayed on that work as view, page or work changes.
 * Information requests of the configured type are answered with the serialized work for a group.
 * Small replies are sent inline; large ones are sent from a background task, with two nested
 * context objects carrying the reply details to it.
 */
using System;

namespace PaintWorkBridge
{
    internal class PaintMessageHandler : Handling.BroadcastHandlerBase, Contracts3.IInformationHandler
    {
        /// <summary>
        /// Set of broadcast codes this handler reacts to; each code selects one branch of
        /// OnBroadcastReceived and the contract type that branch decodes.
        /// </summary>
        private SOLTADEX.Paint.WBBroadcastTypes broadcastTypes;

        /// <summary>
        /// The single information type accepted by CanHandle and HandleInformation, and the type
        /// stamped on every reply this handler sends.
        /// </summary>
        private int informationType;

        /// <summary>
        /// Resolves a group id to its work, both when applying broadcasts and when building
        /// replies.
        /// </summary>
        private YaqsMpCNr9L8dqKZg9O.WorkLookup workLookup;

        private o2qILXfXtoKfi6QWnYX.PaintBroadcaster broadcaster;

        private Broadcasting.ResponseSender responseSender;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Initialize(int informationType, SOLTADEX.Paint.WBBroadcastTypes broadcastTypes, YaqsMpCNr9L8dqKZg9O.WorkLookup workLookup, o2qILXfXtoKfi6QWnYX.PaintBroadcaster broadcaster, Broadcasting.ResponseSender responseSender)
        {
            this.informationType = informationType;
            this.broadcastTypes = broadcastTypes;
            this.workLookup = workLookup;
            this.broadcaster = broadcaster;
            this.responseSender = responseSender;
            // Broadcasts reach this handler only after this subscription. Each further call to
            // Initialize adds another subscription, so every broadcast would then be applied once
            // per call.
            this.broadcaster.BroadcastReceived += OnBroadcastReceived;
        }

        /// <summary>
        /// Called by the broadcaster for each broadcast; one broadcast becomes at most one call on
        /// the target work.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBroadcastReceived(string broadcasterId, string groupId, int broadcastType, byte[] content)
        {
            // Codes outside the configured set are ignored before any lookup or decoding happens.
            if (!broadcastTypes.Contains(broadcastType)) return;

            SOLTADEX.Paint.IWork work = workLookup.GetWork(groupId);
            // A broadcast for a group with no work in the lookup is dropped without any reply.
            if (work == null) return;

            // One serializer instance decodes whichever contract the matching branch needs, and
            // every payload is read from offset 0.
            var serializer = CompactSerialization.CompactObjectSerializer.Instance();

            // Branches are tested in order and the first matching code wins, so if two configured
            // codes were equal only the earlier branch would run. A code that is in the set but
            // matches no branch does nothing.
            if (broadcastType == broadcastTypes.AddView)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.AddViewContract>(content, 0);
                work.OnViewAdded(contract.PageID, contract.View);
                return;
            }
            if (broadcastType == broadcastTypes.RemoveView)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.BasicViewContract>(content, 0);
                work.OnViewRemoved(contract.PageID, contract.ViewID);
                return;
            }
            if (broadcastType == broadcastTypes.MoveViews)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.MoveViewsContract>(content, 0);
                work.OnViewsMoved(contract.PageID, contract.Views, contract.DeltX, contract.DeltY);
                return;
            }
            if (broadcastType == broadcastTypes.ResizeView)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ResizeViewContract>(content, 0);
                work.OnViewResized(contract.PageID, contract.Action, contract.EndPt);
                return;
            }
            if (broadcastType == broadcastTypes.TopMost)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ChangeLevelContract>(content, 0);
                work.OnViewTopMost(contract.PageID, contract.ViewID);
                return;
            }
            if (broadcastType == broadcastTypes.BottomMost)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ChangeLevelContract>(content, 0);
                work.OnViewBotMost(contract.PageID, contract.ViewID);
                return;
            }
            if (broadcastType == broadcastTypes.TopMove)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ChangeLevelContract>(content, 0);
                work.OnViewTopStep(contract.PageID, contract.ViewID);
                return;
            }
            if (broadcastType == broadcastTypes.BottomMove)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ChangeLevelContract>(content, 0);
                work.OnViewBotStep(contract.PageID, contract.ViewID);
                return;
            }
            if (broadcastType == broadcastTypes.Rotate)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.RotateContract>(content, 0);
                work.OnViewRotated(contract.PageID, contract.ViewID, contract.RotateAngle);
                return;
            }
            if (broadcastType == broadcastTypes.PictureViewSetAsBackImage)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.BasicViewContract>(content, 0);
                work.OnPictureViewSetAsBackImage(contract.PageID, contract.ViewID);
                return;
            }
            if (broadcastType == broadcastTypes.ChangeLineWidth)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ChangeLineWidthContract>(content, 0);
                work.OnLineWidthChanged(contract.PageID, contract.ViewID, contract.LineWidth);
                return;
            }
            if (broadcastType == broadcastTypes.ChangeLineDash)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ChangeLineDashContract>(content, 0);
                work.OnLineDashChanged(contract.PageID, contract.ViewID, contract.IsDash);
                return;
            }
            if (broadcastType == broadcastTypes.ChangeLineColor)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ChangeColorContract>(content, 0);
                work.OnLineColorChanged(contract.PageID, contract.ViewID, contract.Color);
                return;
            }
            if (broadcastType == broadcastTypes.ChangeFilledColor)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ChangeColorContract>(content, 0);
                work.OnFilledColorChanged(contract.PageID, contract.ViewID, contract.Color);
                return;
            }
            if (broadcastType == broadcastTypes.ChangeTextFont)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ChangeFontContract>(content, 0);
                work.OnTextFontChanged(contract.PageID, contract.ViewID, contract.Font);
                return;
            }
            if (broadcastType == broadcastTypes.ChangeContent)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ChangeContentContract>(content, 0);
                work.OnContentChanged(contract.PageID, contract.ViewID, contract.Content);
                return;
            }
            if (broadcastType == broadcastTypes.RemovePage)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.RemovePageContract>(content, 0);
                work.OnPageRemoved(contract.PageID);
                return;
            }
            if (broadcastType == broadcastTypes.AddPage)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.AddPageContract>(content, 0);
                work.OnPageAdded(contract.Page);
                return;
            }
            if (broadcastType == broadcastTypes.ClearPage)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.ClearPageContract>(content, 0);
                work.OnPageCleared(contract.PageID);
                return;
            }
            // ClearWork carries no contract, so its content bytes are never read.
            if (broadcastType == broadcastTypes.ClearWork)
            {
                work.OnWorkCleared();
                return;
            }
            if (broadcastType == broadcastTypes.CurrentPageIndexChanged)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.CurrentPageIndexChangedContract>(content, 0);
                work.OnCurrentPageIndexChanged(contract.PageIndex);
                return;
            }
            // This is the last branch, so it needs no return.
            if (broadcastType == broadcastTypes.TagChanged)
            {
                var contract = serializer.Deserialize<SOLTADEX.Paint.TagChangedContract>(content, 0);
                work.OnTagChanged(contract.TagType, contract.Tag);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanHandle(int type)
        {
            // True only for the exact configured information type.
            return type == informationType;
        }

        /// <summary>
        /// Answers a request for a group's work by sending that work, serialized, back to the
        /// requesting user.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void HandleInformation(string sourceUserId, int type, byte[] info)
        {
            // The request context records the sender id so that a later background send can still
            // address the reply.
            var request = new RequestContext();
            request.handler = this;
            request.senderId = sourceUserId;
            // Requests of any other type return here without decoding or replying.
            if (type != informationType) return;

            var response = new ResponseContext();
            response.context = request;
            var serializer = CompactSerialization.CompactObjectSerializer.Instance();
            var contract = serializer.Deserialize<SOLTADEX.Paint.RequestWorkContract>(info, 0);
            // The group id decoded from the request picks which work goes into the reply.
            SOLTADEX.Paint.Work work = workLookup.GetWork(contract.GroupID);
            response.responseBytes = serializer.Serialize<SOLTADEX.Paint.ResponseWorkContract>(new SOLTADEX.Paint.ResponseWorkContract(contract.GroupID, work));
            // Replies up to 2048 bytes go out on the caller's thread. For example, a 2048-byte
            // reply is sent inline, while a 2049-byte reply is handed to Task.Run and the caller
            // returns before that send finishes.
            if (response.responseBytes.Length <= 2048)
            {
                responseSender.Send(response.context.senderId, informationType, response.responseBytes, 2048);
            }
            else
            {
                // The task runs SendInBackground, which reaches SendResponse with the same
                // receiver, type and 2048 argument as the inline path.
                System.Threading.Tasks.Task.Run(response.SendInBackground);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SendResponse(string receiverId, byte[] data)
        {
            responseSender.Send(receiverId, informationType, data, 2048);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] HandleQuery(string a, int b, byte[] c)
        {
            // Queries are never answered: every call returns null, whatever its arguments.
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PaintMessageHandler()
        {
          
        }

        /// <summary>
        /// Carries the handler and the requesting user id, so a reply sent later from a background
        /// task knows where to go.
        /// </summary>
        private sealed class RequestContext
        {
            public PaintMessageHandler handler;

            public string senderId;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RequestContext()
            {
                
            }
        }

        /// <summary>
        /// Pairs the serialized reply with its request context; an instance is the state the
        /// background send works from.
        /// </summary>
        private sealed class ResponseContext
        {
            public byte[] responseBytes;

            public RequestContext context;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public ResponseContext()
            {
                
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void SendInBackground()
            {
                // Runs on a thread-pool thread. It reads responseBytes and context, which were set
                // before Task.Run was called and are not changed afterwards.
                context.handler.SendResponse(context.senderId, responseBytes);
            }
        }
    }
}
