/*
 * One chat-group member: its ID, a validity flag, and the camera and microphone connectors for its
 * media.
 */
using SOLTADEX.Passive.Audio;
using SOLTADEX.Passive.Video;

namespace SOLTADEX.Passive.MultiChat
{
    public interface IChatUnit
    {
        string MemberID { get; }

        bool Valid { get; }

        DynamicCameraConnector DynamicCameraConnector { get; }

        MicrophoneConnector MicrophoneConnector { get; }
    }
}
