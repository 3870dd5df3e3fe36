/*
 * Keeps one shared AudioEngine and runs it only while something needs it. The engine runs when the
 * external hold is nonzero or the active count is nonzero, and it stops when both are zero. Create
 * builds the instance only on its first call. Later calls return that same instance and ignore
 * their arguments. Dispose releases the engine and clears the instance, so the next Create builds
 * a new one.
 */
using ESBasic.Loggers;

namespace AudioCapture
{
  internal class AudioCaptureManager : System.IDisposable
  {
    private ESBasic.Loggers.IAgileLogger logger;
    private static AudioCaptureManager instance = (AudioCaptureManager) null;
    private int externalHold = 0;
    /// <summary>
    /// Calls to SetActive(true) and SetActive(false) must be balanced, or the engine stays running
    /// or stops early.
    /// </summary>
    private int activeCount = 0;
    private AudioEngine engine = (AudioEngine) null;

    public void SetExternalHold(int a)
    {
      this.externalHold = a;
      this.UpdateState();
    }

    public void SetActive(bool a)
    {
      if (a)
        ++this.activeCount;
      else
        --this.activeCount;
      this.UpdateState();
    }

    private AudioCaptureManager(
      int microphoneDeviceIndex,
      int speakerIndex,
      SOLTADEX.Engine.Audio.WaveSampleRate waveSampleRate,
      SOLTADEX.EncodingQuality audioEncodingQuality,
      ESBasic.Loggers.IAgileLogger logger)
    {
      this.logger = logger;
      // The encoding quality maps to the engine's numeric setting: Low gives 2, Middle gives 5,
      // and anything else gives 8.
      int num = 8;
      if (audioEncodingQuality == SOLTADEX.EncodingQuality.Low)
        num = 2;
      if (audioEncodingQuality == SOLTADEX.EncodingQuality.Middle)
        num = 5;
      this.engine = new AudioEngine(microphoneDeviceIndex, speakerIndex, num, waveSampleRate);
    }

    public static AudioCaptureManager Instance() => AudioCaptureManager.instance;

    public static AudioCaptureManager Create(
      int microphoneDeviceIndex,
      int speakerIndex,
      SOLTADEX.Engine.Audio.WaveSampleRate waveSampleRate,
      SOLTADEX.EncodingQuality audioEncodingQuality,
      ESBasic.Loggers.IAgileLogger logger)
    {
      if (AudioCaptureManager.instance == null)
        AudioCaptureManager.instance = new AudioCaptureManager(microphoneDeviceIndex, speakerIndex, waveSampleRate, audioEncodingQuality, logger);
      return AudioCaptureManager.instance;
    }

    internal AudioEngine Engine() => this.engine;

    private void UpdateState()
    {
      if (this.engine == null)
        return;
      try
      {
        // Stop is called whenever both counts are zero, without first checking IsRunning.
        if (this.externalHold == 0 && this.activeCount == 0)
          this.engine.Stop();
        if (this.externalHold != 0 || this.activeCount != 0)
        {
          if (!this.engine.IsRunning())
            this.engine.Start();
        }
      }
      catch (System.Exception ex)
      {
        // A start or stop failure is logged at High level and is not rethrown to the caller.
        this.logger.Log(ex, TextDecoder.Decode("TwBNAEMAUwAuAFAAYQBzAHMAaQB2AGUALgBBAHUAZABpAG8ALgBBAHUAZABpAG8ARABlAHYAaQBjAGUATQBhAG4AYQBnAGUAcgAuAEMAaABhAG4AZwBlAFMAdABhAHQAZQA="), ErrorLevel.High);
      }
    }

    public void Dispose()
    {
      this.engine.Dispose();
      this.engine = (AudioEngine) null;
      // After this, Instance returns null until Create is called again.
      AudioCaptureManager.instance = (AudioCaptureManager) null;
    }
  }
}
