using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using ESBasic;
using ESBasic.Loggers;
using CXZlfbBYpi9kZeJtmtk;
using SaFHPPBzv9ERNBxC1YI;
using j6DnkKS5Mfkfr94Jota;
using App.Localization;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Core;

namespace VideoCapture2
{
    class CapturedVideoEncoder : CaptureSource, IDisposable
{
	private bool useGenericEncode;

	private IAgileLogger logger;

	private CaptureSourceBase sourceBase;

	private volatile bool isDisposed;

	private k5jLgRSBobvc4CLFJN2.CaptureSource captureSourceType;

	private IVideoEncoder videoEncoder;

	private IVideoCodecFactory codecFactory;

	private int frameRate;

	private int frameInterval;

	private object locker;

	private CbGeneric<CaptureSource, byte[]> frameCallback = delegate { };

	private IVideoCapturer videoCapturer;

	private int quantCoef;

	private bool isPaused;

	private DateTime lastRawFrameTime;

	private DateTime previousFrameTime;

	private DateTime lastCapturedTime;

	private byte[] pendingEncodeFrame;

	private byte[] pendingRawFrame;

	private volatile bool keyFrameRequested;

	public event CbGeneric<CaptureSource, byte[], bool> VideoCaptured;

	public event CbGeneric<CaptureSource, Exception> VideoError = delegate { };

	public event CbGeneric<CaptureSource, Size> VideoSizeChanged = delegate { };

	public event CbGeneric<int, int> FrameDiscarded;

	public void AddEncodedFrameCallback(CbGeneric<CaptureSource, byte[]> callback)
	{
		frameCallback += callback;
	}

	public void RemoveEncodedFrameCallback(CbGeneric<CaptureSource, byte[]> callback)
	{
		frameCallback -= callback;
	}

	public IVideoCapturer GetVideoCapturer()
	{
		return videoCapturer;
	}

	public int GetQuantCoef()
	{
		int result = quantCoef;
		if (videoEncoder != null)
		{
			result = videoEncoder.QuantCoef;
		}
		return result;
	}

	public void SetQuantCoef(int value)
	{
		if (videoEncoder == null)
		{
			quantCoef = value;
			return;
		}
		videoEncoder.QuantCoef = value;
		quantCoef = videoEncoder.QuantCoef;
	}

	public Size VideoSizeRevised
	{
		get
		{
			return videoCapturer.VideoSizeRevised;
		}
	}

	public bool IsCapturing
	{
		get
		{
			return videoCapturer.IsVideoCapturing;
		}
	}

	public bool GetIsPaused()
	{
		return isPaused;
	}

	public void SetIsPaused(bool value)
	{
		isPaused = value;
	}

	private void OnVideoFrameCaptured(byte[] data)
	{
		TimeSpan timeSpan = DateTime.Now - lastRawFrameTime;
		// Drops a frame that arrives within 80% of the target interval since the last accepted
		// one. For example, at 25 fps the interval is 40 ms, so frames under 32 ms apart are
		// skipped. A zero or negative gap, such as after a clock step back, is let through.
		if (timeSpan.TotalMilliseconds > 0.0 && timeSpan.TotalMilliseconds <= (double)frameInterval * 0.8)
		{
			return;
		}
		lastRawFrameTime = DateTime.Now;
		// In generic-encode mode the encode buffer is filled from OnCapturerDataCaptured instead,
		// so this path only stamps the time.
		if (useGenericEncode)
		{
			return;
		}
		// Holds only the latest frame. If EncodeLoop has not taken the previous one, that frame is
		// overwritten and never encoded.
		pendingEncodeFrame = data;
	}

	private void OnVideoSizeChanged(Size size)
	{
		// Only rebuilt when an encoder exists. When stopped, Start creates one at the current
		// size.
		if (videoEncoder != null)
		{
			videoEncoder.Dispose();
			videoEncoder = CreateVideoEncoder(size);
			videoEncoder.FrameEncoded += OnFrameEncoded;
		}
		VideoSizeChanged(this, size);
	}

	private IVideoEncoder CreateVideoEncoder(Size size)
	{
		if (codecFactory != null)
		{
			return codecFactory.CreateVideoEncoder(size);
		}
		return CodecFactory.CreateVideoEncoder(logger, captureSourceType, size, frameRate, quantCoef);
	}

	private void OnCapturerError(Exception ex)
	{
		VideoError(this, ex);
	}

	/// <summary>
	/// Uses its own timestamp, independent of lastRawFrameTime, so the two capture callbacks
	/// throttle separately.
	/// </summary>
	private void OnCapturerDataCaptured(byte[] data, bool isKeyFrame)
	{
		TimeSpan timeSpan = DateTime.Now - lastCapturedTime;
		if (timeSpan.TotalMilliseconds > 0.0 && timeSpan.TotalMilliseconds <= (double)frameInterval * 0.8)
		{
			return;
		}
		lastCapturedTime = DateTime.Now;
		// Already-encoded data from the capturer bypasses both loops and goes straight to
		// VideoCaptured.
		if (!videoCapturer.IsEncodedVideoData)
		{
			pendingRawFrame = data;
			if (useGenericEncode)
			{
				pendingEncodeFrame = data;
			}
			return;
		}
		if (VideoCaptured != null)
		{
			VideoCaptured(this, data, isKeyFrame);
		}
	}

	private void EncodeLoop()
	{
		while (!isDisposed)
		{
			// Reads the shared slot once, so a frame arriving during encoding is kept for the next
			// pass.
			byte[] array = pendingEncodeFrame;
			if (!videoCapturer.IsVideoCapturing || array == null)
			{
				Thread.Sleep(5);
				continue;
			}
			// The slot is cleared before the checks below, so a frame skipped by them is
			// discarded, not retried.
			pendingEncodeFrame = null;
			try
			{
				if (!sourceBase.GvVP7jAgIM5() || !sourceBase.CkTP7g0Dy6r())
				{
					continue;
				}
				if (videoEncoder == null)
				{
					continue;
				}
				EncodedResult result = null;
				// Captured before encoding, so a request made mid-encode is not cleared by this
				// pass.
				bool keyFrame = keyFrameRequested;
				// Encoding only happens while isPaused is true; otherwise result stays null and
				// nothing is raised.
				if (isPaused)
				{
					DateTime now = DateTime.Now;
					if (!useGenericEncode)
					{
						result = videoEncoder.EncodeYuv420p(array, keyFrame);
					}
					else
					{
						result = videoEncoder.Encode(array, keyFrame);
					}
					if (SOLTADEX.Passive.AdvancedOptions.LD9SZAHJYL().qmGSl62J8w())
					{
						TimeSpan timeSpan = DateTime.Now - now;
						string frameType = ((result != null) ? (result.IsIFrame ? ResourceStringLoader.LoadResourceString(22370) : ResourceStringLoader.LoadResourceString(22364)) : "");
						string sourceName = ((captureSourceType == k5jLgRSBobvc4CLFJN2.CaptureSource.Normal) ? ResourceStringLoader.LoadResourceString(22384) : ResourceStringLoader.LoadResourceString(22376));
						((Multimedia.Client.MultimediaManager)SOLTADEX.Passive.MultimediaManagerFactory.GetSingleton()).GetLogger().LogWithTime(string.Format(ResourceStringLoader.LoadResourceString(22394), sourceName, frameType, (int)timeSpan.TotalMilliseconds));
					}
				}
				// Cleared even when no encode took place, so a pending key-frame request can be
				// consumed without producing an I-frame.
				if (keyFrame)
				{
					keyFrameRequested = false;
				}
				if (VideoCaptured != null && result != null)
				{
					VideoCaptured(this, result.Data, result.IsIFrame);
				}
			}
			catch (Exception ex)
			{
				if (VideoError != null)
				{
					VideoError(this, ex);
				}
			}
		}
	}

	/// <summary>
	/// Delivers raw frames to frameCallback on its own loop, so a slow callback does not hold up
	/// encoding.
	/// </summary>
	private void RawFrameLoop()
	{
		while (!isDisposed)
		{
			byte[] array = pendingRawFrame;
			if (!videoCapturer.IsVideoCapturing || array == null)
			{
				Thread.Sleep(5);
				continue;
			}
			pendingRawFrame = null;
			try
			{
				frameCallback(this, array);
			}
			catch (Exception ex)
			{
				if (VideoError != null)
				{
					VideoError(this, ex);
				}
			}
		}
	}

	public void RequestKeyFrame()
	{
		Thread.Sleep(200);
		keyFrameRequested = true;
	}

	/// <summary>
	/// Both slots are cleared so stale frames from a previous run are not encoded with the new
	/// encoder.
	/// </summary>
	public void Start()
	{
		lock (locker)
		{
			pendingEncodeFrame = null;
			pendingRawFrame = null;
			videoEncoder = CreateVideoEncoder(videoCapturer.VideoSizeRevised);
			videoEncoder.FrameEncoded += OnFrameEncoded;
			videoCapturer.StartVideo();
		}
	}

	private void OnFrameEncoded(EncodedResult result)
	{
		if (VideoCaptured != null)
		{
			VideoCaptured(this, result.Data, result.IsIFrame);
		}
	}

	public void Stop()
	{
		lock (locker)
		{
			pendingEncodeFrame = null;
			pendingRawFrame = null;
			videoCapturer.StopVideo();
			if (videoEncoder != null)
			{
				videoEncoder.Dispose();
				videoEncoder = null;
			}
		}
	}

	public void StopAsync()
	{
		Task.Run(delegate
		{
			Stop();
		});
	}

	public void Dispose()
	{
		// Set before Stop so both loops exit on their next check rather than waiting on the
		// capturer.
		isDisposed = true;
		Stop();
		videoCapturer.Dispose();
	}
}
}
