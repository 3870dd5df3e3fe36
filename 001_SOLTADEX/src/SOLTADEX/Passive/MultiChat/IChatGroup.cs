/*
 * IChatGroupEntrance joins or exits a group keyed by chat type and group ID. The joined IChatGroup
 * exposes the local member, lookups of other members, and join and exit events; joiners arrive as
 * chat units and leavers as IDs.
 */
using System.Collections.Generic;
using ESBasic;
using SOLTADEX.Contracts;

namespace SOLTADEX.Passive.MultiChat
{
    public interface IChatGroup
    {
        event CbGeneric<IChatUnit> SomeoneJoin;
        
        event CbGeneric<string> SomeoneExit;
        
        string GroupID { get; }

        ChatType ChatType { get; }

        IChatUnit MyChatUnit { get; }

        IChatUnit GetMember(string memberID);

        List<IChatUnit> GetOtherMembers();
    }

    public interface IChatGroupEntrance
    {
        IChatGroup Join(ChatType chatType, string chatGroupID);

        void Exit(ChatType chatType, string chatGroupID);
    }
}
