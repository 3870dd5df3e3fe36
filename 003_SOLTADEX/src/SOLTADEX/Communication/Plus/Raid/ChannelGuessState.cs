/*
 * Enumerates the states of a guessing round: idle, someone guessing, awaiting rejudge, or guesser
 * muted.
 */
namespace SOLTADEX.Communication.Plus.Raid
{
    public enum ChannelGuessState
    {
        None,
        /// <summary>有人抢到猜话权，正在猜
        /// </summary>
        InJudging,

        /// <summary>等待玩家回车后进行猜
        /// </summary>
        ToBeRejudge,

        /// <summary>有人猜错误，此人已经被禁言
        /// </summary>
        GuessedBusy,
    }
}
