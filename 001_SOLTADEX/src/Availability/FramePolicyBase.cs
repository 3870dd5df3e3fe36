namespace Availability
{
    internal interface FramePolicyBase
    {
        /// <summary>
        /// A single yes-or-no check, so each implementation decides what availability means.
        /// </summary>
        bool CheckAvailability();
    }
}
