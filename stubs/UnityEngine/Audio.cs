// Stand-in for the Unity engine: AudioClip, AudioSource, WWW (WAV read here, MP3 through NLayer; a
// streamed clip is decoded as the sound arrives), the audio device (a WAV file named by
// Engine.AudioOutputPath, or nowhere) and AndroidJavaObject.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float[] m_Data;
        /// <summary>A streamed clip's decoded sound that has arrived and is not yet played; null for a whole clip.</summary>
        internal Queue<float> m_Arrived;
        internal volatile bool m_Arriving;
        public int channels { get; internal set; }
        public int frequency { get; internal set; }

        /// <summary>A whole clip is ready at once, a streamed one once its first sound has arrived.</summary>
        public bool isReadyToPlay
        {
            get
            {
                if (m_Arrived == null) return true;
                lock (m_Arrived) return m_Arrived.Count > 0;
            }
        }

        internal void Arrive(float[] data, int count)
        {
            lock (m_Arrived)
            {
                for (int i = 0; i < count; i++) m_Arrived.Enqueue(data[i]);
            }
        }

        /// <summary>The frames that can be played from frame on: the rest of a whole clip, or what has arrived of a stream.</summary>
        internal int Available(int frame)
        {
            if (m_Arrived == null) return m_Data.Length / channels - frame;
            lock (m_Arrived) return m_Arrived.Count / channels;
        }

        /// <summary>Copies up to frames frames from frame on into an interleaved stereo block; the number copied.</summary>
        internal int Read(int frame, int frames, float[] block)
        {
            float[] data = m_Data;
            int at = frame * channels;
            frames = Math.Min(frames, Available(frame));
            if (m_Arrived != null)
            {
                lock (m_Arrived) data = Enumerable.Range(0, frames * channels).Select(i => m_Arrived.Dequeue()).ToArray();
                at = 0;
            }
            for (int i = 0; i < frames; i++)
            {
                block[2 * i] = data[at + i * channels];
                block[2 * i + 1] = data[at + i * channels + (channels > 1 ? 1 : 0)];
            }
            return frames;
        }
    }

    public class AudioSource : Behaviour
    {
        internal static List<AudioSource> s_Sources = new List<AudioSource>();
        const int BlockFrames = 1024;
        public AudioClip clip;
        int m_Frame;
        double m_Due;
        /// <summary>Stereo frames read from the clip and not yet passed, and the play position among them.</summary>
        float[] m_Read = new float[0];
        double m_At;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            m_Frame = 0;
            m_Due = 0;
            m_Read = new float[0];
            m_At = 0;
            isPlaying = clip != null;
            if (!s_Sources.Contains(this)) s_Sources.Add(this);
        }

        public void Stop() { isPlaying = false; }

        /// <summary>Plays the time that has passed in stereo blocks through the object's OnAudioFilterRead.</summary>
        internal static void Tick(float deltaTime)
        {
            foreach (AudioSource s in s_Sources.ToList())
            {
                if (!s.isPlaying || s.m_Destroyed || !s.isActiveAndEnabled) continue;
                // Unity mixes sound on its own audio thread as real time passes. Here sound only
                // advances when Engine.Step calls Tick, by that frame's deltaTime, in blocks of
                // 1024 output frames, so nothing plays between steps.
                s.m_Due += deltaTime * AudioDevice.Rate;
                while (s.isPlaying && s.m_Due >= BlockFrames)
                {
                    // A stream that has not yet brought a whole block waits for it.
                    if (s.clip.m_Arriving && s.clip.Available(s.m_Frame) < s.Needed())
                    {
                        s.m_Due = 0;
                        break;
                    }
                    s.PlayBlock();
                }
            }
        }

        double Step { get { return (double)clip.frequency / AudioDevice.Rate; } }

        /// <summary>The clip's frames still to read for the next block's last frame and the one after it.</summary>
        int Needed() { return Math.Max(0, (int)(m_At + (BlockFrames - 1) * Step) + 2 - m_Read.Length / 2); }

        /// <summary>Steps through the clip at the ratio of its rate to the output's, between frames in a straight line.</summary>
        void PlayBlock()
        {
            m_Due -= BlockFrames;
            var more = new float[Needed() * 2];
            int got = clip.Read(m_Frame, more.Length / 2, more);
            m_Frame += got;
            m_Read = m_Read.Concat(more.Take(got * 2)).ToArray();
            int have = m_Read.Length / 2, frames = 0;
            var block = new float[BlockFrames * 2];
            for (; frames < BlockFrames && (int)m_At < have; frames++, m_At += Step)
            {
                int j = (int)m_At, k = Math.Min(j + 1, have - 1);
                float f = (float)(m_At - j);
                block[2 * frames] = m_Read[2 * j] + (m_Read[2 * k] - m_Read[2 * j]) * f;
                block[2 * frames + 1] = m_Read[2 * j + 1] + (m_Read[2 * k + 1] - m_Read[2 * j + 1]) * f;
            }
            int passed = Math.Min((int)m_At, have);
            m_Read = m_Read[(2 * passed)..];
            m_At -= passed;
            foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
            {
                // Unity calls OnAudioFilterRead on the audio thread with the output's channel
                // count. Here it runs on the thread that calls Engine.Step, always with two
                // channels, on every MonoBehaviour of the object that has a method of that name.
                if (Engine.FindMethod(b.GetType(), "OnAudioFilterRead") != null) Engine.Send(b, "OnAudioFilterRead", block, 2);
            }
            AudioDevice.Write(block, frames);
            if (!clip.m_Arriving && clip.Available(m_Frame) <= 0 && m_Read.Length == 0) isPlaying = false;
        }
    }

    /// <summary>The sound card: 16-bit stereo WAV at 44100 Hz written to Engine.AudioOutputPath.</summary>
    static class AudioDevice
    {
        internal const int Rate = 44100;
        static FileStream s_File;
        static string s_Path;

        internal static void Close()
        {
            s_File?.Dispose();
            s_File = null;
        }

        internal static void Write(float[] block, int frames)
        {
            if (Engine.AudioOutputPath == null) return;
            if (s_File == null || s_Path != Engine.AudioOutputPath)
            {
                Close();
                s_Path = Engine.AudioOutputPath;
                s_File = new FileStream(s_Path, FileMode.Create, FileAccess.ReadWrite);
                var w = new BinaryWriter(s_File);
                w.Write("RIFF".ToCharArray()); w.Write(36); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(Rate); w.Write(Rate * 4); w.Write((short)4); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(0);
            }
            var bytes = new byte[frames * 4];
            for (int i = 0; i < frames * 2; i++)
            {
                short v = (short)Math.Round(Math.Clamp(block[i], -1f, 1f) * 32767);
                bytes[2 * i] = (byte)v;
                bytes[2 * i + 1] = (byte)(v >> 8);
            }
            s_File.Seek(0, SeekOrigin.End);
            s_File.Write(bytes, 0, bytes.Length);
            int data = (int)s_File.Length - 44;
            s_File.Seek(4, SeekOrigin.Begin); s_File.Write(BitConverter.GetBytes(data + 36), 0, 4);
            s_File.Seek(40, SeekOrigin.Begin); s_File.Write(BitConverter.GetBytes(data), 0, 4);
            s_File.Flush();
        }
    }

    /// <summary>Loads a file path, a file:// or an http:// address in the background, in chunks as they arrive.</summary>
    public class WWW : IDisposable
    {
        readonly Task m_Load;
        readonly BlockingCollection<byte[]> m_Chunks = new BlockingCollection<byte[]>();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        public string error { get; private set; }
        public bool isDone { get { return m_Load.IsCompleted; } }

        public WWW(string url)
        {
            m_Load = Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("http://") || url.StartsWith("https://"))
                    {
                        using (var http = new HttpClient())
                        using (Stream s = await http.GetStreamAsync(url, m_Cancel.Token)) await Receive(s);
                    }
                    else
                    {
                        using (Stream s = File.OpenRead(url.StartsWith("file://") ? new Uri(url).LocalPath : url)) await Receive(s);
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                m_Chunks.CompleteAdding();
            });
        }

        async Task Receive(Stream s)
        {
            var buffer = new byte[16384];
            int n;
            while ((n = await s.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0) m_Chunks.Add(buffer[..n]);
        }

        /// <summary>Ends the download.</summary>
        public void Dispose() { m_Cancel.Cancel(); }

        /// <summary>
        /// The decoded sound, WAV by its RIFF header and anything else as MP3: a whole clip once the download
        /// is done (null when it is neither), or a streamed clip at once, decoded as the sound arrives.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            // threeD is ignored here, while in Unity it decides whether the clip is 3D.
            if (stream) return Stream();
            if (!isDone || error != null) return null;
            try
            {
                byte[] b = m_Chunks.SelectMany(c => c).ToArray();
                return b.Length > 12 && b[0] == 'R' && b[1] == 'I' ? ReadWav(b) : ReadMp3(b);
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }

        AudioClip Stream()
        {
            var clip = new AudioClip { m_Arrived = new Queue<float>(), m_Arriving = true };
            Task.Run(() =>
            {
                try
                {
                    m_Chunks.TryTake(out byte[] first, Timeout.Infinite);
                    var received = new ChunkStream(m_Chunks, first ?? new byte[0]);
                    if (first != null && first.Length > 1 && first[0] == 'R' && first[1] == 'I')
                    {
                        // A WAV file is finite: it plays once it is all there.
                        var all = new MemoryStream();
                        received.CopyTo(all);
                        AudioClip whole = ReadWav(all.ToArray());
                        clip.channels = whole.channels;
                        clip.frequency = whole.frequency;
                        clip.Arrive(whole.m_Data, whole.m_Data.Length);
                        return;
                    }
                    using (var mp3 = new NLayer.MpegFile(received))
                    {
                        clip.channels = mp3.Channels;
                        clip.frequency = mp3.SampleRate;
                        var buffer = new float[8192];
                        int n;
                        while ((n = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0) clip.Arrive(buffer, n);
                    }
                    if (!clip.isReadyToPlay) error = error ?? "not an MP3";
                }
                catch (Exception e)
                {
                    // The download's own error, when there is one, says why.
                    error = error ?? e.Message;
                }
                finally
                {
                    clip.m_Arriving = false;
                }
            });
            return clip;
        }

        /// <summary>Reads the download's chunks as they arrive; it ends where the download does.</summary>
        sealed class ChunkStream : Stream
        {
            readonly BlockingCollection<byte[]> m_Chunks;
            byte[] m_Current;
            int m_Pos;
            long m_Read;

            public ChunkStream(BlockingCollection<byte[]> chunks, byte[] first) { m_Chunks = chunks; m_Current = first; }

            public override int Read(byte[] buffer, int offset, int count)
            {
                while (m_Pos == m_Current.Length)
                {
                    if (!m_Chunks.TryTake(out byte[] next, Timeout.Infinite)) return 0;
                    m_Current = next;
                    m_Pos = 0;
                }
                int n = Math.Min(count, m_Current.Length - m_Pos);
                Array.Copy(m_Current, m_Pos, buffer, offset, n);
                m_Pos += n;
                m_Read += n;
                return n;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { return m_Read; } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }

        static AudioClip ReadWav(byte[] b)
        {
            int format = 0, channels = 0, rate = 0, bits = 0, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(b, body);
                    channels = BitConverter.ToInt16(b, body + 2);
                    rate = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToInt16(b, body + 14);
                }
                else if (id == "data")
                {
                    size = Math.Min(size, b.Length - body);
                    var data = new float[size / (bits / 8)];
                    for (int i = 0; i < data.Length; i++)
                    {
                        int at = body + i * (bits / 8);
                        if (format == 3 && bits == 32) data[i] = BitConverter.ToSingle(b, at);
                        else if (bits == 16) data[i] = BitConverter.ToInt16(b, at) / 32768f;
                        else if (bits == 8) data[i] = (b[at] - 128) / 128f;
                        else throw new InvalidDataException("unsupported WAV: " + bits + " bits");
                    }
                    return new AudioClip { m_Data = data, channels = channels, frequency = rate };
                }
                pos = body + size + (size & 1);
            }
            throw new InvalidDataException("WAV without data");
        }

        static AudioClip ReadMp3(byte[] b)
        {
            using (var mp3 = new NLayer.MpegFile(new MemoryStream(b)))
            {
                var all = new List<float>();
                var buffer = new float[8192];
                int n;
                while ((n = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0) all.AddRange(buffer.Take(n));
                if (all.Count == 0) throw new InvalidDataException("not an MP3");
                return new AudioClip { m_Data = all.ToArray(), channels = mp3.Channels, frequency = mp3.SampleRate };
            }
        }
    }

    /// <summary>Makes the class of that full name from the loaded assemblies and calls its methods by name.</summary>
    public class AndroidJavaObject
    {
        readonly object m_Object;

        public AndroidJavaObject(string className, params object[] args)
        {
            // Unity's AndroidJavaObject makes a Java object through JNI on Android. Here className
            // names a .NET type, looked up in the loaded assemblies and, failing that, again after
            // loading every DLL in the program's folder; args go to its constructor.
            Type type = FindType(className);
            if (type == null)
            {
                foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try { Assembly.LoadFrom(dll); } catch (Exception) { }
                }
                type = FindType(className) ?? throw new TypeLoadException("java class not found: " + className);
            }
            m_Object = Activator.CreateInstance(type, args);
        }

        static Type FindType(string className)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }

        object Invoke(string methodName, object[] args)
        {
            // The method is chosen only by its name and number of arguments: the first public one
            // that matches. Each argument is converted with Convert.ChangeType, unlike Unity,
            // which matches a Java signature built from the argument types.
            MethodInfo m = m_Object.GetType().GetMethods().First(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            ParameterInfo[] ps = m.GetParameters();
            object[] converted = args.Select((a, i) => Convert.ChangeType(a, ps[i].ParameterType)).ToArray();
            try
            {
                return m.Invoke(m_Object, converted);
            }
            catch (TargetInvocationException e)
            {
                // The called method's own exception is rethrown, where Unity raises
                // AndroidJavaException for an exception from Java.
                throw e.InnerException;
            }
        }
    }
}
