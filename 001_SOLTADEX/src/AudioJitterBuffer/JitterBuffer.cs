/*
 * Buffers decoded audio for one named stream and sizes the buffer from how evenly packets arrive.
 * PushFrame decodes incoming data, or substitutes a silence frame for empty data, then queues it
 * depending on the mode and raises FrameReceived. TryPullFrame drains the queue and reports an
 * underrun once until new data is pushed. AdjustDelay consumes the timestamps gathered by
 * RecordArrival, turns their mean deviation into a target capacity and moves toward it in limited
 * steps; Initialize fixes the capacity and switches this tuning off.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ESBasic;
using ESBasic.ObjectManagement;
using SOLTADEX.Engine.Audio;
using SOLTADEX.Passive.OSPlatform;
namespace AudioJitterBuffer{
internal class JitterBuffer
{
	private int minCapacity;

	private int maxCapacity;

	private bool autoAdjust;

	private IAudioDecoder decoder;

	/// <summary>
	/// Set when an underrun is reported and cleared by each pushed frame that is queued or
	/// reported, so BufferUnderrun fires once per emptying.
	/// </summary>
	private bool underrunRaised;

	private CircleQueue<byte[]> frameQueue;

	/// <summary>
	/// One zero-filled 640-byte array shared by every instance and enqueued for every empty packet,
	/// so nothing may write into it.
	/// </summary>
	internal static byte[] SilenceFrame = new byte[640];

	public event CbGeneric<string, int, int> BufferStatus;

	public event CbGeneric<string, byte[]> FrameReceived;

	public event CbGeneric<string> BufferUnderrun;

	private string streamName;

	private JitterBufferMode bufferMode;

	private bool isMuted;

	private List<DateTime> arrivalTimes;

	private int receivedCount;

	private int loadPercent;

	private int minArrivalCount;

	/// <summary>
	/// One buffer per remote speaker, decoding with a decoder of its own. The capacity starts at
	/// three times the smallest, as AdaptiveBuffer's does, and is then tuned between 10 and 50
	/// frames by AdjustDelay; frameLimit is
	/// the number of frames in one adjustment period, and fewer arrivals than that (never fewer than
	/// the two a deviation needs) count as too few to judge.
	/// </summary>
	public JitterBuffer(IAudioFactory audioFactory, string streamName, int sampleRate, int frameLimit)
	{
		this.streamName = streamName;
		decoder = audioFactory.CreateDecoder(sampleRate);
		minCapacity = 10;
		maxCapacity = 50;
		minArrivalCount = Math.Max(2, frameLimit);
		arrivalTimes = new List<DateTime>(100);
		frameQueue = new CircleQueue<byte[]>(minCapacity * 3);
		autoAdjust = true;
	}

	public string StreamName
	{
		get
		{
			return streamName;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public int GetFrameCount()
	{
		return frameQueue.Count;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public int GetCapacity()
	{
		return frameQueue.Size;
	}

	internal JitterBufferMode BufferMode
	{
		get
		{
			return bufferMode;
		}
		set
		{
			bufferMode = value;
		}
	}

	public bool IsMuted
	{
		get
		{
			return isMuted;
		}
		set
		{
			isMuted = value;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Initialize(int a)
	{
		// Replaces the queue, dropping any queued frames, and disables AdjustDelay for good.
		frameQueue = new CircleQueue<byte[]>(a);
		autoAdjust = false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ReleaseDecoder()
	{
		decoder.Dispose();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void RecordArrival()
	{
		arrivalTimes.Add(DateTime.Now);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void PushFrame(byte[] _data)
	{
		// Counted before the mode check, so UpdateLoadPercent sees traffic even when fully muted.
		receivedCount++;
		if (bufferMode == JitterBufferMode.MuteFully)
		{
			return;
		}
		if (_data == null || _data.Length == 0)
		{
			// Modes other than Normal and MuteFully still raise FrameReceived but queue nothing.
			if (bufferMode == JitterBufferMode.Normal)
			{
				frameQueue.Enqueue(SilenceFrame);
			}
			if (FrameReceived != null)
			{
				FrameReceived(streamName, SilenceFrame);
			}
			underrunRaised = false;
			return;
		}
		byte[] array = decoder.Decode(_data);
		// A frame the decoder rejects is dropped silently and leaves underrunRaised as it was.
		if (array == null)
		{
			return;
		}
		if (bufferMode == JitterBufferMode.Normal)
		{
			frameQueue.Enqueue(array);
		}
		if (FrameReceived != null)
		{
			FrameReceived(streamName, array);
		}
		underrunRaised = false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool TryPullFrame(out byte[] _data)
	{
		bool result = frameQueue.Dequeue(out _data);
		// Checked after the dequeue, so taking the last frame reports an underrun while still
		// returning true.
		if (!underrunRaised && frameQueue.Count == 0)
		{
			underrunRaised = true;
			if (BufferUnderrun != null)
			{
				BufferUnderrun(streamName);
			}
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void UpdateLoadPercent()
	{
		// Scaled against 50 pushes per period: 40 pushes give 80, and 48 give 96, which is raised
		// to 100.
		loadPercent = receivedCount * 100 / 50;
		if (loadPercent > 95)
		{
			loadPercent = 100;
		}
		receivedCount = 0;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public int GetLoadPercent()
	{
		return loadPercent;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void AdjustDelay()
	{
		if (!autoAdjust)
		{
			return;
		}
		// Muting returns before the swap below, so timestamps pile up and are judged together at
		// the next unmuted call.
		if (isMuted)
		{
			return;
		}
		List<DateTime> arrivals = arrivalTimes;
		arrivalTimes = new List<DateTime>(100);
		if (arrivals.Count == 0)
		{
			return;
		}
		if (arrivals.Count < minArrivalCount)
		{
			ChangeCapacity(maxCapacity);
			return;
		}
		List<int> list = new List<int>(100);
		for (int num4 = 1; num4 < arrivals.Count; num4++)
		{
			// Gaps between consecutive arrivals, truncated to whole milliseconds.
			list.Add((int)(arrivals[num4] - arrivals[num4 - 1]).TotalMilliseconds);
		}
		int num5 = GetMeanDeviation(list);
		if (num5 <= 20)
		{
			ChangeCapacity(minCapacity);
		}
		else if (num5 <= 200)
		{
			// Linear between the bounds: a deviation of 110 gives 10 + 40 * 90 / 200 = 28 frames,
			// and 200 gives 46 before jumping to 50.
			int num7 = minCapacity + (maxCapacity - minCapacity) * (num5 - 20) / 200;
			ChangeCapacity(num7);
		}
		else
		{
			ChangeCapacity(maxCapacity);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ChangeCapacity(int a)
	{
		if (a == GetCapacity())
		{
			return;
		}
		// Growth is capped at half the current size and shrinking at a fifth, then rounded down to
		// a multiple of 5: from 30 toward 10 the step is 6, giving 24, stored as 20; toward 50 it
		// is 15, giving 45.
		int step = Math.Abs(a - frameQueue.Size);
		int direction = (a > frameQueue.Size) ? 1 : (-1);
		float ratio = (direction > 0) ? 0.5f : 0.2f;
		int maxStep = (int)(frameQueue.Size * ratio);
		if (maxStep < step)
		{
			step = maxStep;
		}
		a = frameQueue.Size + direction * step;
		a = a / 5 * 5;
		frameQueue.ChangeSize(a);
		if (BufferStatus != null)
		{
			BufferStatus(streamName, a, GetFrameCount());
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private int GetMeanDeviation(List<int> _timeSpan)
	{
		int num = 0;
		for (int i = 0; i < _timeSpan.Count; i++)
		{
			num += _timeSpan[i];
		}
		// Integer mean; the list is never empty here because at least two arrivals give one gap.
		int num2 = num / _timeSpan.Count;
		int num3 = 0;
		for (int j = 0; j < _timeSpan.Count; j++)
		{
			num3 += Math.Abs(_timeSpan[j] - num2);
		}
		return num3 / _timeSpan.Count;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Clear()
	{
		// Empties the queue but keeps its capacity, the arrival history and the underrun flag.
		frameQueue.Clear();
	}
}
}
