/*
 * Moves a channel's quality level up or down in response to reported delays and dropped frames.
 * Attach wires the session host's DelayReported event to OnDelayReported and applies the default
 * level. With one guest, the reporter's delay is used, or zero if the guest filter rejects that
 * user. With several guests, delays are summed until the first guest in the list reports, and then
 * their average is used. Adjust lowers the level after two calm rounds in a row and raises it when
 * frames drop or delay is high, with SetLevel clamping the result to 3–31.
 */
using System.Collections.Generic;
using ESBasic;

namespace AdaptiveQuality
{
  internal class QualityController
  {
    private ChannelControl channelControl;
    private GuestFilter guestFilter;
    private SessionHost sessionHost = null;
    private int defaultLevel = 6;
    private int accumulatedDelay = 0;
    private bool enabled = true;
    private ulong lastDroppedFrames = 0;
    /// <summary>
    /// Counts calm rounds in a row; any other outcome resets it.
    /// </summary>
    private int calmRounds = 0;

    public void Attach(GuestFilter guestFilter, ChannelControl channelControl, SessionHost sessionHost, int defaultLevel)
    {
      this.guestFilter = guestFilter;
      this.channelControl = channelControl;
      this.sessionHost = sessionHost;
      this.sessionHost.DelayReported += new CbGeneric<string, int>(this.OnDelayReported);
      this.defaultLevel = defaultLevel;
      this.ApplyLevel();
    }

    private void OnDelayReported(string userID, int delay)
    {
      if (!this.enabled || !this.sessionHost.IsActive())
        return;
      List<string> guests = this.sessionHost.GetGuests();
      if (guests.Count == 0)
        return;
      if (guests.Count == 1)
      {
        if (this.guestFilter.IsAllowed(userID))
          this.Adjust(delay);
        else
          this.Adjust(0);
        return;
      }
      // Example: three guests report 30, 60 and 90, so the sum is 180. When guests[0] reports, 180
      // / 3 = 60 is passed to Adjust. The divisor is the guest count, not the number of reports
      // received.
      this.accumulatedDelay += delay;
      if (guests[0] == userID)
      {
        int average = this.accumulatedDelay / guests.Count;
        this.accumulatedDelay = 0;
        this.Adjust(average);
      }
    }

    public int Level() => this.channelControl.Quality();

    public void SetLevel(int level)
    {
      if (level < 3)
        level = 3;
      if (level > 31)
        level = 31;
      this.channelControl.SetQuality(level);
    }

    public bool Enabled() => this.enabled;

    public void SetEnabled(bool value) => this.enabled = value;

    private void Adjust(int delay)
    {
      // This is the number of frames dropped since the previous Adjust, because lastDroppedFrames
      // holds the counter from the last call.
      int dropped = (int) (this.channelControl.DroppedFrames() - this.lastDroppedFrames);
      this.lastDroppedFrames = this.channelControl.DroppedFrames();
      int step;
      // Calm means no new drops and a delay of 30 or less. Only every second calm round lowers the
      // level: by 2, or by 1 at level 8 or below.
      if (dropped == 0 && delay <= 30)
      {
        ++this.calmRounds;
        if (this.calmRounds < 2)
          return;
        this.calmRounds = 0;
        step = 2;
        if (this.Level() <= 8)
          step = 1;
        this.SetLevel(this.Level() - step);
      }
      else if (dropped <= 1 && delay <= 50)
      {
        this.calmRounds = 0;
      }
      else
      {
        this.calmRounds = 0;
        // Example: a delay of 70 gives 70 / 20 = 3, capped to 2. At level 7 or below the step is
        // always 1, even for a delay under 20.
        step = delay / 20;
        if (step > 2)
          step = 2;
        if (this.Level() <= 7)
          step = 1;
        this.SetLevel(this.Level() + step);
      }
    }

    public void ApplyLevel()
    {
      if (this.enabled)
        this.channelControl.SetQuality(this.defaultLevel);
    }
  }
}
