// Stand-in for the Unity engine: AudioClip, AudioSource, WWW (WAV read here, MP3 through NLayer), the
// audio device (a WAV file named by Engine.AudioOutputPath, or nowhere) and AndroidJavaObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float[] m_Data;
        public int channels { get; internal set; }
        public int frequency { get; internal set; }
        public int samples { get { return m_Data.Length / channels; } }
    }

    public class AudioSource : Behaviour
    {
        internal static List<AudioSource> s_Sources = new List<AudioSource>();
        const int BlockFrames = 1024;
        public AudioClip clip;
        int m_Frame;
        double m_Due;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            m_Frame = 0;
            m_Due = 0;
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
                s.m_Due += deltaTime * s.clip.frequency;
                while (s.isPlaying && s.m_Due >= BlockFrames) s.PlayBlock();
            }
        }

        void PlayBlock()
        {
            m_Due -= BlockFrames;
            int frames = Math.Min(BlockFrames, clip.samples - m_Frame);
            var block = new float[BlockFrames * 2];
            for (int i = 0; i < frames; i++)
            {
                int at = (m_Frame + i) * clip.channels;
                block[2 * i] = clip.m_Data[at];
                block[2 * i + 1] = clip.m_Data[at + (clip.channels > 1 ? 1 : 0)];
            }
            m_Frame += frames;
            foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
            {
                if (Engine.FindMethod(b.GetType(), "OnAudioFilterRead") != null) Engine.Send(b, "OnAudioFilterRead", block, 2);
            }
            AudioDevice.Write(block, frames, clip.frequency);
            if (m_Frame >= clip.samples) isPlaying = false;
        }
    }

    /// <summary>The sound card: 16-bit stereo WAV written to Engine.AudioOutputPath.</summary>
    static class AudioDevice
    {
        static FileStream s_File;
        static string s_Path;

        internal static void Close()
        {
            s_File?.Dispose();
            s_File = null;
        }

        internal static void Write(float[] block, int frames, int rate)
        {
            if (Engine.AudioOutputPath == null) return;
            if (s_File == null || s_Path != Engine.AudioOutputPath)
            {
                Close();
                s_Path = Engine.AudioOutputPath;
                s_File = new FileStream(s_Path, FileMode.Create, FileAccess.ReadWrite);
                var w = new BinaryWriter(s_File);
                w.Write("RIFF".ToCharArray()); w.Write(36); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(rate); w.Write(rate * 4); w.Write((short)4); w.Write((short)16);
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

    /// <summary>Loads a file path, a file:// or an http:// address in the background.</summary>
    public class WWW
    {
        readonly Task m_Load;
        byte[] m_Bytes;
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
                        using (var http = new HttpClient()) m_Bytes = await http.GetByteArrayAsync(url);
                    }
                    else
                    {
                        m_Bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
        }

        /// <summary>The decoded sound: WAV by its RIFF header, anything else as MP3; null when it is neither.</summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            if (m_Bytes == null) return null;
            try
            {
                return m_Bytes.Length > 12 && m_Bytes[0] == 'R' && m_Bytes[1] == 'I' ? ReadWav(m_Bytes) : ReadMp3(m_Bytes);
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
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
            MethodInfo m = m_Object.GetType().GetMethods().First(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            ParameterInfo[] ps = m.GetParameters();
            object[] converted = args.Select((a, i) => Convert.ChangeType(a, ps[i].ParameterType)).ToArray();
            try
            {
                return m.Invoke(m_Object, converted);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
