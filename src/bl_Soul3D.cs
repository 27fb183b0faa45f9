/*
 * Applies a stereo enhancement chain to interleaved float audio blocks, in place. Init must run
 * first: it builds the bass biquads, four RMS limiters, two compressors, twenty allpass delay
 * stages and the 4096-frame scratch buffers, all at a fixed 44100 Hz. Each SoulMateEffectSetereo
 * call scales the block to ±32767 and adds a bass-filtered copy. It then builds a reverb from ten
 * allpass stages per channel, low-passes and limits it, and adds an envelope-driven compressor
 * copy. Dry and reverb are mixed with the public gain fields, limited again and crossfaded into
 * the buffer. The low-pass state, the crossfade position and the frame counters are static, so
 * every instance shares them.
 */
using System;
using System.IO;
using UnityEngine;


public class bl_Soul3D {
    public bool isSpeaker;
    /// <summary>
    /// Length of the crossfade between dry and processed audio; it is the denominator of the mix
    /// weight in SoulMateEffectSetereo, and startCount moves between 0 and this value.
    /// </summary>
    public int hangoverSample = 44100;
    public float m_Volumen = 1f;
    /// <summary>
    /// Length of every scratch buffer, so one call can process at most 4096 stereo frames, that is
    /// a data array of up to 8192 floats.
    /// </summary>
    private const int EFFECT_MAX_LEN = 4096;
    private const float HDF_1DT = 1f;
    /// <summary>
    /// Used as the column count of the limiter and compressor gain tables and, in SetEffectInit, as
    /// the limiter RMS window length.
    /// </summary>
    private const int HDF_1TBL_NUM = 1024;
    private const float HDF_THR = 1024f;
    private const float HDF_2DT = 1f;
    private const int HDF_2TBL_NUM = 32768;
    /// <summary>
    /// Layout of the compressor tables filled by SetScomp_TB: 65 entries 16 apart for envelopes up
    /// to 1024, then 256 entries 512 apart above that.
    /// </summary>
    private const float CMP_1DT = 16f;
    private const int CMP_1TBL_NUM = 64;
    private const float CMP_THR = 1024f;
    private const float CMP_2DT = 512;
    private const int CMP_2TBL_NUM = 255;
    /// <summary>
    /// Layout of the limiter tables read by limit(): below LMT_THR the envelope is indexed in steps
    /// of 16 over 64 cells, above it in steps of 256 over 512 cells, so the top cell reaches 1024 +
    /// 512*256 = 132096.
    /// </summary>
    private const float LMT_1DT = 16f;
    private const int LMT_1TBL_NUM = 64;
    private const float LMT_THR = 1024f;
    private const float LMT_2DT = 256f;
    private const int LMT_2TBL_NUM = 512;
    private const float M_LN2 = 0.6931472f;
    /// <summary>
    /// Mix gains read by SoulMateEffectSetereo on every block: BASS_gain scales the bass path,
    /// Comp_gain the compressor copy, RefOrg/RefAdd/RefMix the final dry, same-side reverb and
    /// opposite reverb weights, RefFlt_gain the reverb low-pass coefficient.
    /// </summary>
    public float BASS_gain;
    public float Comp_gain;
    public float RefOrg_gain;
    public float RefAdd_gain;
    public float RefMix_gain;
    public float RefFlt_gain;
    public float Spatial_gain;
    public float SoftM_gain;
    public float SoftR_gain;
    public float Dream_gain;
    public float Amp_gain;
    /// <summary>
    /// Bass path per channel: pl0/pr0 (PSP0) feed pl1/pr1 (PSP1); their history persists across
    /// calls so blocks join seamlessly.
    /// </summary>
    private biquad pl0;
    private biquad pr0;
    private biquad pl1;
    private biquad pr1;
    private biquad dfl;
    private biquad dfr;
    private biquad htl;
    private biquad htr;
    /// <summary>
    /// Allpass reverb stages indexed [channel, stage]: row 0 is left and row 1 right, ten stages
    /// each, whose feedback, delay and amp are refreshed from the Ref_* arrays on every call.
    /// </summary>
    private reverb[,] a2b;
    private rbm_param rbm_p0;
    /// <summary>
    /// liml0/limr0 limit the final mix and limrevl0/limrevr0 the reverb signal; each keeps its own
    /// channel's envelope and gain.
    /// </summary>
    private Tlimit liml0;
    private Tlimit limr0;
    private Tlimit limrevl0;
    private Tlimit limrevr0;
    /// <summary>
    /// Two compressor states, index 0 for left and 1 for right.
    /// </summary>
    private TScomp[] scomp;
    /// <summary>
    /// Static, so the LPF1D state, the frame counters and the crossfade position are shared by all
    /// instances; two instances processing different streams would disturb each other's filter and
    /// fades.
    /// </summary>
    private static float stateR;
    private static float stateL = 0;
    private static int fcount;
    private static int fcount2;
    private static int startCount;
    private bool prev_mode;
    /// <summary>
    /// Per-block scratch buffers of EFFECT_MAX_LEN entries allocated by SetEffectInit; while
    /// processing they hold samples at the ±32767 scale.
    /// </summary>
    private float[] Pcm0_L;
    private float[] Pcm0_R;
    private float[] Temp_L;
    private float[] Temp_R;
    private float[] Tem1_L;
    private float[] Tem1_R;
    private float[] Tem2_L;
    private float[] Tem2_R;
    private float[] Tem3_L;
    private float[] Tem3_R;
    private float[] Tem4_L;
    private float[] Tem4_R;
    private float[] BGMS_L;
    private float[] BGMS_R;
    private float[] TREB_L;
    private float[] TREB_R;
    private float[] REV0_L;
    private float[] REV0_R;
    private float[] REV1_L;
    private float[] REV1_R;
    public float Input_gain = 0.8f;
    /// <summary>
    /// Selects the coefficient set built by BiQuad_new; only LPF, HPF, BPF, PEQ, LSH and HSH use
    /// the frequency, gain and bandwidth arguments, the other handled types load fixed
    /// coefficients.
    /// </summary>
    private enum FilterType : int {
        LPF = 0,
        HPF = 1,
        BPF = 2,
        NOTCH = 3,
        PEQ = 4,
        LSH = 5,
        HSH = 6,
        PSP0 = 7,
        PSP1 = 8,
        LPF0 = 9,
        LPF1 = 10,
        TBFL = 11,
        TBFM = 12,
        HETF = 13,
        DEFF = 14,
        PLAIN = 15,
        ALLPASS = 16,
        LPFREVERB = 17,
        COMB2 = 18,
        ALLPASS2 = 19,
        CHPF = 20,
        LPL0 = 21,
        LPL1 = 22,
        LPL2 = 23,
        LPL3 = 24,
        LPL4 = 25            
    }
/// <summary>
/// Pair of circular output-history buffers with their positions and the wrap mask D, read by
/// RM_Cross.
/// </summary>
private struct TCross {
    public float[] ll;
    public int pl;
    public float[] rr;
    public int pr;
    public int D;
    public int DD;
}

private struct TEQ_param {
    public int band_num;
    public biquad[] lpl;
    public biquad[] lpr;
    public float[] eq_gain;
}

/// <summary>
/// State of one compressor channel: a running-sum window (buffer, bufidx, bufsize, sum), a smoothed
/// envelope, the knee thresholds and ratio set by TScomp_new, and the gain tables filled by
/// SetScomp_TB.
/// </summary>
private struct TScomp {
    public float envelop;
    public float attackD;
    public float releaseD;
    public float HighTh;
    public float LowTh;
    public float HighTh2;
    public float LowTh2;
    public float gain;
    public float scale;
    public float agc_gain;
    public float agc_gain2;
    public float state;
    public float threshold_log;
    public float threshold_log2;
    public float log_soft;
    public float log_soft2;
    public float r;
    public float r2;
    public float R2;
    public float R1;
    public float C_T2;
    public float C_2T;
    public float sum;
    public float[] buffer;
    public float diff_attack;
    public float nagativ_slop;
    public float[,] comp_tbl1;
    public float[,] comp_tbl2;
    public int bufidx;
    public int bufsize;
    public int attackCount;
    public int deessing;
}

/// <summary>
/// Circular delay line whose buffer w holds D+1 samples, with p as the write position and M the
/// buffer length.
/// </summary>
private struct Tdelay {
    public float[] w;
    public int p;
    public int D;
    public int M;
    public int count;
    public int r;
    public int r1;
    public int r2;
    public int r3;
}

/// <summary>
/// State of one limiter channel: a running sum of squares over bufsize samples gives the RMS, which
/// is smoothed into envelop, mapped through limit_tbl1/limit_tbl2 to a gain, and then smoothed
/// again through gainMin and gain.
/// </summary>
private struct Tlimit {
    public float envelop;
    public float attackD;
    public float releaseD;
    public float Th;
    public float gain;
    public float gainMin;
    public float R2;
    public float R1;
    public float C_T2;
    public float C_2T;
    public float sum;
    public float[] buffer;
    public int bufidx;
    public int bufsize;
    public float[,] limit_tbl1;
    public float[,] limit_tbl2;
    public Tdelay delay;
}

/// <summary>
/// Normalized biquad: a0..a2 are the feed-forward taps, a3 and a4 the feedback taps already divided
/// by the leading denominator term, and x1, x2, y1, y2 the last two inputs and outputs.
/// </summary>
private struct biquad {
    public float a0;
    public float a1;
    public float a2;
    public float a3;
    public float a4;
    public float x1;
    public float x2;
    public float y1;
    public float y2;
}

private struct rbm_param {
    public float roomsize;
    public float comb2_damp;
    public float wet;
    public float dry;
    public float width;
    public float pre_coeff;
    public float post_coeff;
    public int init_delay;
    public float wet1;
    public float wet2;
    public float feedback_tmp;
    public int delay_tmp;
    public float l_pre_state;
    public float r_pre_state;
    public float l_post_state;
    public float r_post_state;
}

/// <summary>
/// One allpass stage: w is the delay buffer of D+1 samples, p its write position, Delay the read
/// offset, feedback the allpass coefficient and amp the output gain.
/// </summary>
private struct reverb {
    public float a0;
    public float a1;
    public float a2;
    public float a3;
    public float a4;
    public float x1;
    public float x2;
    public float y1;
    public float y2;
    public float a;
    public float[] w;
    public int p;
    public float d1;
    public float d2;
    public float feedback;
    public float amp;
    public float fstate;
    public int D;
    public int Delay;
}

private FileStream m_Stream;
private StreamWriter m_writer;
/// <summary>
/// Per-stage settings copied into both channels by Update_Param on every call: feedback
/// coefficient, delay in samples (truncated to int) and output amplitude. While an amp stays at
/// zero, that stage outputs silence.
/// </summary>
public float[] Ref_gain = new float[10];
public float[] Ref_delay = new float[10];
public float[] Ref_Again = new float[10];
/// <summary>
/// Clears only the filter history; the coefficients stay as BiQuad_new set them.
/// </summary>
private void BiQuad_status_init(ref biquad b) {
    b.x1 =  b.x2 = 0.0f;
    b.y1 = b.y2 = 0.0f;
}
/// <summary>
/// Coefficients follow the usual biquad design: A = 10^(dbGain/40), omega = 2*pi*freq/srate, and
/// alpha = sin(omega)*sinh(ln2/2*bandwidth*omega/sin(omega)), where 0.346573621 is ln2/2 and the
/// two Exp terms form the sinh.
/// </summary>
private void BiQuad_new(FilterType type, float dbGain, float freq, float srate, float bandwidth, ref biquad b) {
    float A, omega, sn, cs, alpha, beta;
    float a0 = 1.0f, a1 = 1.0f, a2 = 1.0f, b0 = 1.0f, b1 = 1.0f, b2 = 1.0f;
    A = Mathf.Pow(10.0f, dbGain / 40); omega = 2.0f * 3.14159265f * freq / srate;
    sn = Mathf.Sin(omega);
    cs = Mathf.Cos(omega);
    float alpha_tmp = 0.346573621f * bandwidth * omega / sn;
    alpha = sn * (Mathf.Exp(alpha_tmp) - Mathf.Exp(-alpha_tmp)) / 2; beta = Mathf.Sqrt(A + A);
    // Types with no case here keep the starting value 1 for all six terms, so every stored
    // coefficient becomes 1.
    switch (type) {
        case FilterType.LPF:
            b0 = (1 - cs) / 2; b1 = 1 - cs; b2 = (1 - cs) / 2;
            a0 = 1 + alpha; a1 = -2 * cs; a2 = 1 - alpha; break;
        case FilterType.HPF:
            b0 = (1 + cs) / 2; b1 = -(1 + cs); b2 = (1 + cs) / 2;
            a0 = 1 + alpha; a1 = -2 * cs; a2 = 1 - alpha; break;
        case FilterType.BPF:
            b0 = alpha; b1 = 0; b2 = -alpha;
            a0 = 1 + alpha; a1 = -2 * cs; a2 = 1 - alpha; break;
        case FilterType.PEQ:
            b0 = 1+(alpha*A); b1 = -2*cs; b2 = 1-(alpha*A);
            a0 = 1+(alpha/A); a1 = -2*cs; a2 = 1-(alpha/A); break;
        case FilterType.LSH:
            b0 = A*((A+1)-(A-1)*cs+beta*sn); b1 = 2*A*((A-1)-(A+1)*cs);
            b2 = A*((A+1)-(A-1)*cs-beta*sn);
            a0 = (A+1)+(A-1)*cs+beta*sn; a1 = -2*((A-1)+(A+1)*cs);
            a2 = (A+1)+(A-1)*cs-beta*sn; break;
        case FilterType.HSH:
            b0 = A*((A+1)+(A-1)*cs+beta*sn); b1 = -2*A*((A-1)+(A+1)*cs);
            b2 = A*((A+1)+(A-1)*cs-beta*sn);
            a0 = (A+1)-(A-1)*cs+beta*sn; a1 = 2*((A-1)-(A+1)*cs);
            a2 = (A+1)-(A-1)*cs-beta*sn; break;
        // The fixed-coefficient cases never read A, alpha or beta, so the NaN that 0/0 gives when
        // freq is 0, as in SetEffectInit, does not reach the stored coefficients.
        case FilterType.PSP0:
            b0 = -0.8677025323f; b1 = 1.4896195813f; b2 = -0.6888971768f;
            a0 = 1.0000000000f; a1 = -1.2667612404f; a2 = 0.2865733801f;
            break;
        case FilterType.PSP1:
            b0 = -0.9991844821f; b1 = 0.0000000000f; b2 = 0.0000000000f;
            a0 = 1.0000000000f; a1 = -0.1931844364f; a2 = 0.0000000000f;
            break;
        case FilterType.LPF0:
            b0 = 0.005682856280689132f; b1 = 0.0000000000f; b2 = 0.0000000000f;
            a0 = 1.0000000000f; a1 = -0.994317143719311f; a2 = 0.0000000000f;
            break;
        case FilterType.LPF1:
            b0 = 0.8006828562806873f; b1 = 0.0000000000f; b2 = 0.0000000000f;
            a0 = 1.0000000000f; a1 = 0.1943171437193128f; a2 = 0.0000000000f;
            break;
        case FilterType.TBFL:
            b0 = 0.00010291776722322389f; b1 = 0.0000000000f; b2 = 0.0000000000f;
            a0 = 1.0000000000f; a1 = -1.9972288757696993f; a2 = 0.9972619045967707f;
            break;
        case FilterType.TBFM:
            b0 = 0.0006222828199897685f; b1 = 0.0000000000f; b2 = 0.0000000000f;
            a0 = 1.0000000000f; a1 = -1.9924871737874464f; a2 = 0.9925867875643585f;
            break;
        case FilterType.HETF:
            b0 = 1.8974476998f; b1 = -1.8974476998f; b2 = 0.0000000000000f;
            a0 = 1.0f;a1 = -0.90195316424f; a2 = 0.0000000000f;
            break;
        case FilterType.DEFF:
            b0 = 0.8027190461f; b1 = -1.6054380922f; b2 = 0.802719046f;
            a0 = 1.0f; a1 = -1.59548845889f; a2 = 0.6153875585f;
            break;
        case FilterType.CHPF:
            b0 = 0.18974476998f; b1 = -0.18974476998f; b2 = 0.000000f;
            a0 = 1.0f; a1 = -0.90195316424f; a2 = 0.0000000f;
            break;
        case FilterType.LPL0:
            b0 = 0.18974476998f; b1 = -0.18974476998f; b2 = 0.000000f;
            a0 = 1.0f; a1 = -0.90195316424f; a2 = 0.0000000f;
            break;
        case FilterType.LPL1:
            b0 = 0.3072f; b1 = 0.0000f; b2 = 0.0000f;
            a0 = 1.0f; a1 = -0.8713f; a2 = 0.0000f;
            break;
        case FilterType.LPL2:
            b0 = 0.6547f; b1 = 0.0000f; b2 = 0.0000f;
            a0 = 1.0f; a1 = -0.5635f; a2 = 0.0000f;
            break;
        case FilterType.LPL3:
            b0 = 0.6547f; b1 = 0.0000f; b2 = 0.0000f;
            a0 = 1.0f; a1 = -0.5635f; a2 = 0.0000f;
            break;
        case FilterType.LPL4:            
            b0 = 0.0317f; b1 = 0.0000f; b2 = 0.0000f;
            a0 = 1.0f; a1 = -1.7969f; a2 = 0.8279f;
            break;
    }
    // Stores b0..b2 as a0..a2 and the feedback terms a1, a2 as a3, a4, all divided by a0, so the
    // block filters run with a unit leading coefficient; the history is cleared as well.
    b.a0 = b0/a0; b.a1 = b1/a0; b.a2 = b2/a0; b.a3 = a1/a0; b.a4 = a2/a0;
    b.x1 = b.x2 = 0.0f;
    b.y1 = b.y2 = 0.0f;
}
/// <summary>
/// The buffer must already hold D+1 entries, so Reverb_new has to have run first.
/// </summary>
private void Reverb_status_init(ref reverb b) {
    b.p = 0; b.a = 0.0f; b.d1 = 0.0f; b.d2 = 0.0f; b.fstate = 0.0f;
    b.x1 = b.x2 = 0.0f;
    b.y1 = b.y2 = 0.0f;
    for (int n = 0; n < (b.D+1); n++) b.w[n] = 0.0f;
}
/// <summary>
/// Allocates a MaxDelay+1 delay buffer and stores Delay, feedback and amp; the stored biquad taps
/// are set to zero, and the stage's stored state depends only on Delay, MaxDelay, feedback and amp.
/// </summary>
private void Reverb_new(FilterType type, float dbGain, float freq, float srate, float bandwidth, int Delay, int MaxDelay, float feedback, float amp, ref reverb b) {
    float A, omega, sn, cs, alpha, beta;
    float a0 = 1.0f, a1 = 1.0f, a2 = 1.0f, b0 = 1.0f, b1 = 1.0f, b2 = 1.0f;
    A = Mathf.Pow(10.0f, dbGain / 40); omega = 2.0f * 3.14159265f * freq / srate;
    sn = Mathf.Sin(omega); cs = Mathf.Cos(omega);
    float alpha_tmp = 0.346573621f * bandwidth * omega / sn;
    alpha = sn * (Mathf.Exp(alpha_tmp) - Mathf.Exp(-alpha_tmp)) / 2;
    beta = Mathf.Sqrt(A + A);
    b.w = new float[MaxDelay+1];
    b.p = 0; b.D = MaxDelay; b.Delay = Delay;
    b.a = 0.0f; b.d1 = 0.0f; b.d2 = 0.0f;
    b.feedback = feedback; b.amp = amp;
    b.fstate = 0.0f;
    b0 = 0.0f; b1 = 0.0f; b2 = 0.0f;
    a0 = 1.0f; a1 = 0.0f; a2 = 0.0f;
    b.a0 = b0/a0; b.a1 = b1/a0; b.a2 = b2/a0; b.a3 = a1/a0; b.a4 = a2/a0;
    b.x1 = b.x2 = 0.0f;
    b.y1 = b.y2 = 0.0f;
    for (int n = 0; n < (b.D+1); n++) b.w[n] = 0.0f;
}
/// <summary>
/// Zeros the line; w must already have D+1 entries from Tdelay_new.
/// </summary>
private void Tdelay_status_init(ref Tdelay b) {
    b.p = 0; b.count = 0;
    b.r = 0; b.r1 = 0; b.r2 = 0; b.r3 = 0;
    for (int n = 0; n < (b.D+1); n++) b.w[n] = 0.0f;
}
/// <summary>
/// Allocates Delay+1 slots so write positions 0..Delay are valid; M records that length.
/// </summary>
private void Tdelay_new(int Delay, ref Tdelay b) {
    b.w = new float[Delay+1];
    b.p = 0;
    b.D = Delay; b.M = Delay+1;
    b.count = 0;
    b.r = 0; b.r1 = 0; b.r2 = 0; b.r3 = 0;
    for (int n = 0; n < (Delay+1); n++) b.w[n] = 0.0f;
}
/// <summary>
/// Above Th, in dB terms (ln(env)/R1 equals 20*log10(env)), the output level is M - (M-T)^2/(E + M
/// - 2T), with E the input level, T the threshold and M the ceiling from Tlimit_new; the returned
/// gain is output over input. At E = T the output equals T, joining unity gain, and it approaches M
/// as E grows. Below Th, including env 0, the gain is 1.
/// </summary>
private float Get_Limit_Gain(float env, int flag, ref Tlimit b) {
    float gain = 1.0f;
    if (env >= b.Th) {
        float env_log = Mathf.Log(env);
        gain = Mathf.Exp(b.R2 - b.R1*b.C_T2/(env_log/b.R1 + b.C_2T) - env_log);
    }
    return gain;
}
/// <summary>
/// Fills two lookup rows: 65 entries for envelopes 0 to 1024 in steps of 16 and 513 entries for
/// 1024 to 132096 in steps of 256, the layouts limit() reads. Row 0 comes from b1 and row 1 from
/// b2; Tlimit_new passes the same limiter for both, so the rows match.
/// </summary>
private void Set_TLimit_TB(ref Tlimit b, ref Tlimit b1, ref Tlimit b2, int m1, int m2) {
    int n = 0;
    float env;
    for (; n < (HDF_1TBL_NUM/16+1); n++) {
        env = n*LMT_1DT;
        b.limit_tbl1[0,n] = Get_Limit_Gain(env, m1, ref b1);
        b.limit_tbl1[1,n] = Get_Limit_Gain(env, m2, ref b2);
    }
    n = 0;
    for (; n < HDF_1TBL_NUM/2+1; n++) {
        env = HDF_1TBL_NUM + n*LMT_2DT;
        b.limit_tbl2[0,n] = Get_Limit_Gain(env, m1, ref b1);
        b.limit_tbl2[1,n] = Get_Limit_Gain(env, m2, ref b2);
    }
}
/// <summary>
/// Resets envelope, running sum, window, delay line and gains to their start values; tables and
/// time constants stay.
/// </summary>
private void Tlimit_status_init(ref Tlimit b) {
    b.bufidx = 0;
    b.sum = 0.0f;
    b.envelop = 0.0f;
    Tdelay_status_init(ref b.delay);
    b.gain = 1.0f;
    b.gainMin = 1.0f;
    for (int n = 0; n < b.bufsize+1; n++) b.buffer[n] = 0.0f;
}
private void Tlimit_new(int srate, int bufsize, ref Tlimit b) {
    int i;
    float max_sample = 32767.0f;
    // At 44100 Hz the attack time constant is 441 samples (10 ms) and the release 2205 samples (50
    // ms), giving smoothing factors exp(-1/441) ≈ 0.9977 and exp(-1/2205) ≈ 0.99955.
    float attackDT = 1.0f*srate/1000.0f*10.0f;
    float releaseDT = 1.0f*srate/1000.0f*50.0f;
    float m2 = 0.0f;
    float m3 = -16.0f;
    // m2 is the 0 dB ceiling (32767) and m3 the -16 dB threshold (about 5193); m4 and m5 are the
    // same in dB, about 90.3 and 74.3. With these, a full-scale envelope of 32767 gives
    // Get_Limit_Gain an output of m4 - 256/32 = m4 - 8 dB, a gain of -8 dB.
    m2 = max_sample*Mathf.Pow(10.0f, m2/20);
    m3 = max_sample*Mathf.Pow(10.0f, m3/20);
    b.Th = m3;
    float m4 = 20.0f * Mathf.Log(m2) / Mathf.Log(10);
    float m5 = 20.0f * Mathf.Log(m3) / Mathf.Log(10);
    b.R1 = Mathf.Log(10.0f) / 20.0f;
    b.C_T2 = (m4-m5)*(m4-m5);  b.C_2T = m4-2.0f*m5;
    b.R2 = b.R1*m4;
    // Both tables get 1024 columns, more than the 65 and 513 entries Set_TLimit_TB writes.
    b.limit_tbl1 = new float[2,HDF_1TBL_NUM];
    b.limit_tbl2 = new float[2,HDF_1TBL_NUM];
    Set_TLimit_TB(ref b, ref b, ref b, 0, 1);
    if (attackDT > 0.0f) {b.attackD = Mathf.Exp(-(1.0f/(attackDT)));} else {b.attackD = 0.0f;}
    if (releaseDT > 0.0f) {b.releaseD = Mathf.Exp(-(1.0f/(releaseDT)));} else {b.releaseD = 0.0f;}
    b.buffer = new float[bufsize+1];
    b.bufidx = 0;
    b.sum = 0.0f;
    b.bufsize = bufsize;
    b.envelop = 0.0f;
    b.delay = new Tdelay();
    Tdelay_new(2000, ref b.delay);
    b.gain = 1.0f;
    b.gainMin = 1.0f;
    for (i = 0; i < bufsize+1; i++) b.buffer[i] = 0.0f;
}
/// <summary>
/// Fills the compressor gain rows: 65 entries for envelopes 0 to 1024 in steps of 16 and 256
/// entries from 1024 to 131584 in steps of 512, row 0 with flag 0 and row 1 with flag 1.
/// </summary>
private void SetScomp_TB(ref TScomp b, ref TScomp b1, ref TScomp b2, int m1, int m2) {
    int n = 0;
    float env;
    for (; n < (CMP_1TBL_NUM+1); n++) {
        env = n*CMP_1DT;
        b.comp_tbl1[0,n] = GetScompGain(env, m1, ref b1);
        b.comp_tbl1[1,n] = GetScompGain(env, m2, ref b2);
    }
    n = 0;
    for (; n < CMP_2TBL_NUM+1; n++) {
        env = CMP_THR + n*CMP_2DT;
        b.comp_tbl2[0,n] = GetScompGain(env, m1, ref b1);
        b.comp_tbl2[1,n] = GetScompGain(env, m2, ref b2);
    }
}
/// <summary>
/// Static compression curve in the log domain. Above HighTh the gain is (env/threshold)^r; between
/// LowTh and HighTh a quadratic knee exp(x^2*r/(4*log_soft)) with x = ln(env/threshold) + log_soft;
/// below LowTh the gain stays 1 unless deessing selects a knee-shaped curve. With the first
/// parameter row (threshold ≈ 10362, ratio 5 so r = -0.8), env at twice the threshold lies above
/// HighTh (1.78 times threshold) and gives 2^-0.8 ≈ 0.574.
/// </summary>
private float GetScompGain(float env, int flag, ref TScomp b) {
    float gain;
    if (flag == 0) {
        gain = 1.0f;
        if (env >= b.HighTh) {
            float env_log = Mathf.Log(env);
            gain = Mathf.Exp((env_log - b.threshold_log)*b.r);
        } else {
            if (env >= b.LowTh) {
                float env_log = Mathf.Log(env);
                float x = env_log - b.threshold_log + b.log_soft;
                gain = Mathf.Exp(x * x * b.r / (4.0f * b.log_soft));
            } else {
                if (b.deessing != 0) {
                    float env_log = 0.0f;
                    if (b.deessing == 1) env_log = Mathf.Log(env*((env+1)/b.LowTh));
                    if (b.deessing == 2) env_log = Mathf.Log(env*Mathf.Sqrt((env+1)/b.LowTh));
                    if (b.deessing == 3) env_log = Mathf.Log(env);
                    float x = env_log - b.threshold_log + b.log_soft;
                    gain = Mathf.Exp(x * x * b.r / (4.0f * b.log_soft));
                }
            }
        }
        // Every result, the unity case included, is multiplied by the makeup gain agc_gain and the
        // output scale.
        gain *= b.agc_gain*b.scale;
    } else {
        gain = 1.0f;
        if (env >= b.HighTh) {
            float env_log = Mathf.Log(env);
            gain = Mathf.Exp((env_log - b.threshold_log)*b.r);
        } else {
            if (env >= b.LowTh) {
                float env_log = Mathf.Log(env) + (env-b.LowTh)*0.00005f;
                float x = env_log - b.threshold_log + b.log_soft;
                gain = Mathf.Exp(x * x * b.r / (4.0f * b.log_soft));
            } else {
                if (b.deessing != 0) {
                    float env_log = 0.0f;
                    if (b.deessing == 1) env_log = Mathf.Log(env*((env+1)/b.LowTh));
                    if (b.deessing == 2) env_log = Mathf.Log(env*Mathf.Sqrt((env+1)/b.LowTh));
                    if (b.deessing == 3) env_log = Mathf.Log(env);
                    float x = env_log - b.threshold_log + b.log_soft;
                    gain = Mathf.Exp(x * x * b.r / (4.0f * b.log_soft));
                }
            }
        }
        gain *= b.agc_gain*b.scale;
    }
    return gain;
}
/// <summary>
/// Resets the running window, envelope and output smoother; thresholds, tables and time constants
/// stay.
/// </summary>
private void TScomp_status_init(ref TScomp b) {
    b.bufidx = 0;
    b.sum = 0.0f;
    b.envelop = 0.0f;
    b.state = 0.0f;
    for (int n = 0; n < b.bufsize+1; n++) b.buffer[n] = 0.0f;
}
/// <summary>
/// Threshold, knees and scale arrive in dB and are converted to the ±32767 scale. For the first
/// parameter row: threshold -10 dB becomes 32767*10^-0.5 ≈ 10362; 5 dB knees give LowTh ≈ 5827 and
/// HighTh ≈ 18427; ratio 5 gives r = -0.8; scale -16 dB becomes 0.158; agc_gain =
/// 1/10^(0.8*(-10)/20) ≈ 2.51.
/// </summary>
private void TScomp_new(float attackD, float releaseD, float SoftKneeL, float SoftKneeH, float Thr, float Ratio, int deessing, int bufsize, float scale, ref TScomp b) {
    int i;
    float max_sample = 32767.0f;
    float org_thr = Thr;
    Thr = max_sample*Mathf.Pow(10.0f, Thr/20);
    b.threshold_log = Mathf.Log(Thr);
    float SoftKneeAve = (SoftKneeL + SoftKneeH)/2.0f;
    b.log_soft = Mathf.Log(Mathf.Pow(10.0f, SoftKneeAve/20));
    b.LowTh = Thr*Mathf.Pow(10.0f, -SoftKneeL/20);
    b.HighTh = Thr*Mathf.Pow(10.0f, SoftKneeH/20);
    b.r = -(1.0f-(1.0f/Ratio));
    b.scale = Mathf.Pow(10.0f, scale/20);
    b.agc_gain = 1.0f/Mathf.Pow(10.0f, -b.r*org_thr/20);
    b.attackCount = 0; b.deessing = deessing;
    b.nagativ_slop = 0.1f; b.state = 0.0f;
    b.comp_tbl1 = new float[2,HDF_1TBL_NUM];
    b.comp_tbl2 = new float[2,HDF_1TBL_NUM];
    SetScomp_TB(ref b, ref b, ref b, 0, 1);
    // attackD and releaseD arrive as time constants in samples and become per-sample smoothing
    // factors exp(-1/T); SetEffectInit passes 4.41 and 132.3, giving about 0.797 and 0.9925.
    if (attackD > 0.0f) {b.attackD = Mathf.Exp(-1.0f/(attackD));} else {attackD = 0.0f;}
    if (releaseD > 0.0f) {b.releaseD = Mathf.Exp(-1.0f/(releaseD));} else {releaseD = 0.0f;}
    b.buffer = new float[bufsize+1];
    b.bufidx = 0;
    b.sum = 0.0f;
    b.bufsize = bufsize;
    b.envelop = 0.0f;
    for (i = 0; i < bufsize+1; i++) b.buffer[i] = 0.0f;
}
/// <summary>
/// Direct-form-I biquad over num samples of inL - w*inR, where w = 0 filters inL alone. History is
/// copied into locals and written back at the end, so consecutive blocks filter as one continuous
/// signal.
/// </summary>
private void BiQuadMixBlk(float[] inL, float[] inR, float[] Out, float w, int num, ref biquad b) {
    int i;
    float xn0, x1, x2, y1, y2, s;
    float a0 = b.a0; float a1 = b.a1; float a2 = b.a2;
    float b1 = b.a3; float b2 = b.a4;
    x1 = b.x1; x2 = b.x2;
    y1 = b.y1; y2 = b.y2;
    for (i = 0; i < num; i++) {
        s = inL[i]-w*inR[i];
        // The tiny constant -1e-35 keeps a small offset in the recursion, so the output does not
        // settle at exact zero; it lies far below any audible level.
        xn0 = a0*s+a1*x1+a2*x2-b1*y1-b2*y2-1e-35f;
        x2 = x1; x1 = s;
        y2 = y1; y1 = xn0;
        Out[i] = y1;
    }
    b.x1 = x1; b.x2 = x2;
    b.y1 = y1; b.y2 = y2;
}
/// <summary>
/// Same recursion as BiQuadMixBlk on inL alone, with each output multiplied by s; the stored
/// history holds the unscaled output.
/// </summary>
private void BiQuadMixBlk_Scale(float[] inL, float[] inR, float[] Out, float s, int num, ref biquad b) {
    int i;
    float xn0, x1, x2, y1, y2;
    float a0 = b.a0; float a1 = b.a1; float a2 = b.a2;
    float b1 = b.a3; float b2 = b.a4;
    x1 = b.x1; x2 = b.x2;
    y1 = b.y1; y2 = b.y2;
    for (i = 0; i < num; i++) {
        float x0 = inL[i];
        xn0 = a0*x0+a1*x1+a2*x2-b1*y1-b2*y2-1e-35f;
        x2 = x1; x1 = x0;
        y2 = y1; y1 = xn0;
        Out[i] = s*y1;
    }
    b.x1 = x1; b.x2 = x2;
    b.y1 = y1; b.y2 = y2;
}
/// <summary>
/// One allpass stage: y = x + g*d and out = d - g*y, where d is the buffered sample and g the stage
/// feedback; out*amp is added to Out, so callers must clear Out first. The write position moves
/// down one slot per sample, so slot wpos+Delay holds the value written Delay samples ago; Delay 0
/// reads the slot about to be overwritten, a delay of the full D+1 length (3001 after
/// SetEffectInit). Delay wraps modulo D+1 and must not be negative.
/// </summary>
private void AllpassBlkAddOut(float[] InL, float[] InR, float[] Out, float mixgain, float scale, int numSamples, ref reverb b) {
    int i, wpos, D, Delay;
    float yi, Di, qi, pi, x, y1, d1, fstate, a, feedback;
    wpos = b.p; y1 = b.a; d1 = b.d1;
    float[] w = b.w;
    D = b.D; Delay = b.Delay;
    fstate = b.fstate; a = 0.2f; pi = 1.0f-a;
    feedback = b.feedback;
    for (i = 0; i < numSamples; i++) {
        Di = w[(wpos+Delay) % (D+1)];
        // x is InL plus mixgain times InR; the block calls pass 0, so only InL feeds the stage.
        x = InL[i]+mixgain*InR[i];
        fstate = 0.0f;
        // With fstate reset to 0 each sample the feedback term is just feedback*d; with feedback 0
        // the stage is a pure delay scaled by amp.
        yi = x + feedback * (Di - fstate);
        qi = -feedback * yi + Di;
        w[wpos] = yi;
        wpos--; if (wpos > D) {wpos -= (D+1);} if (wpos < 0) {wpos += (D+1);}
        Out[i] += qi*b.amp;
    }
    b.fstate = fstate;
    b.p = wpos;
}
/// <summary>
/// Same stage as AllpassBlkAddOut, but Out is overwritten with out*amp, which lets stages be
/// chained in series.
/// </summary>
private void AllpassBlkAddIn(float[] InL, float[] InR, float[] Out, float mixgain, float scale, int numSamples, ref reverb b) {
    int i, wpos, D, Delay;
    float yi, Di, qi, pi, x, y1, d1, fstate, a, feedback;
    wpos = b.p; y1 = b.a; d1 = b.d1;
    float[] w = b.w;
    D = b.D; Delay = b.Delay;
    fstate = b.fstate; a = 0.2f; pi = 1.0f-a;
    feedback = b.feedback;
    for (i = 0; i < numSamples; i++) {
        Di = w[(wpos+Delay) % (D+1)];
        x = InL[i]+mixgain*InR[i];
        fstate = 0.0f;
        yi = x + feedback * (Di - fstate);
        qi = -feedback * yi + Di;
        w[wpos] = yi;
        wpos--; if (wpos > D) {wpos -= (D+1);} if (wpos < 0) {wpos += (D+1);}
        Out[i] = qi*b.amp;
    }
    b.fstate = fstate;
    b.p = wpos;
}
/// <summary>
/// One-pole low-pass y = cof*prev + (1-cof)*x on both channels, with prev held in the static
/// stateL/stateR so it carries across blocks and instances. cof 0 passes the input; with cof 0.5 a
/// step from 0 to 1000 yields 500, 750, 875. Input and output may be the same arrays since each
/// sample is read before it is written.
/// </summary>
private void LPF1D(ref float[] Lpcm, ref float[] Rpcm, ref float[] Lout, ref float[]Rout, float cof, int numSamples) {
    for (int i = 0; i < numSamples; i++) {
        Lout[i] = stateL*cof + (Lpcm[i])*(1.0f-cof);
        Rout[i] = stateR*cof + (Rpcm[i])*(1.0f-cof);
        stateL = Lout[i];
        stateR = Rout[i];
    }
}
/// <summary>
/// Per-sample RMS limiter. The window index advances before use and wraps at bufsize-1, so slots
/// 0..bufsize-1 hold the last bufsize squared samples and RMS = sqrt(sum/bufsize). The envelope
/// follows the RMS with attackD while rising and releaseD while falling, and the table row is
/// chosen by the sample's sign.
/// </summary>
private float limit(float sample, ref Tlimit b) {
    int i;
    if (b.bufidx == b.bufsize-1) {b.bufidx = 0;} else {b.bufidx++;}
    b.sum -= b.buffer[b.bufidx];
    b.buffer[b.bufidx] = sample*sample;
    b.sum += b.buffer[b.bufidx];
    // Clamping keeps float rounding in the running subtraction from giving a negative sum and a
    // NaN square root.
    if (b.sum < 0.0f) b.sum = 0.0f;
    float c = Mathf.Sqrt(b.sum/b.bufsize);
    float d;
    if (c > b.envelop) {d = b.attackD;} else {d = b.releaseD;}
    b.envelop = (1.0f-d)*c+d*b.envelop;
    if (b.envelop < 0.0f) {b.envelop = 0.0f;}
    if (sample >= 0.0f) {i = 0;} else {i = 1;}
    float gain = 1.0f;
    // Two-region table lookup with linear interpolation. Below LMT_THR the step is 16. Above it
    // the step is LMT_2DT (256). For example, envelop 3000 gives x = (3000-1024)/256 = 7.72, so p
    // = 7 and q = 0.72. Past the last entry the gain is held at the final value.
    if (b.envelop > LMT_THR) {
        float x = ((b.envelop-LMT_THR)/LMT_2DT);
        int p = (int)x;
        float q = x-p;
        if (p > (LMT_2TBL_NUM-1)) {
            p = (LMT_2TBL_NUM-1);
            q = 0.0f;
        }
        gain = (1-q)*b.limit_tbl2[i,p]+q*b.limit_tbl2[i,p+1];
    } else {
        float x = (b.envelop/LMT_1DT);
        int p = (int)x;
        float q = x-p;
        if (p > (LMT_1TBL_NUM-1)) {
            p = (LMT_1TBL_NUM-1);
            q = 0.0f;
        }
        gain = (1-q)*b.limit_tbl1[i,p]+q*b.limit_tbl1[i,p+1];
    }
    // gainMin drops at once to any lower table gain and otherwise creeps back toward 1 by one
    // millionth per sample. gain then follows gainMin: while below it, it rises 1% of the gap per
    // sample; otherwise it moves 40% of the way down each sample, so reductions act faster than
    // they are released.
    if (b.gainMin > gain) {b.gainMin = gain;} else {b.gainMin = b.gainMin*0.999999f+0.000001f;}
    if (b.gain < b.gainMin) {b.gain = b.gain*0.99f+b.gainMin*0.01f;} else {b.gain = b.gain*0.6f+b.gainMin*0.4f;}
    return b.gain;
}
/// <summary>
/// Applies scale, then multiplies each channel by the gain of its own limiter; left and right are
/// independent, so a loud left channel does not reduce the right. Works in place since each index
/// is read before it is written.
/// </summary>
private void Blimit(ref float[] L_in, ref float[] R_in, ref float[] L_out, ref float[] R_out, float scale, int numSamples, ref Tlimit bl, ref Tlimit br) {
    for (int i = 0; i < numSamples; i++) {
        float x0 = L_in[i];
        float x1 = R_in[i];
        x0 *= scale; x1 *= scale;
        float yl = limit(x0, ref bl);
        float yr = limit(x1, ref br);
        x0 *= yl;
        x1 *= yr;
        L_out[i] = x0;
        R_out[i] = x1;
    }
}
/// <summary>
/// Adds a level-dependent copy of In to Out. The envelope tracks the mean absolute value over
/// bufsize samples, smoothed with attackD/releaseD and floored at 50; gain = (envelope/32767)^-0.1
/// lifts quiet signals: 32767 gives 1, 3277 (-20 dB) about 1.26, and the floor caps it near 1.91.
/// The product with scale is smoothed by state = 0.1*state + 0.9*value before being added.
/// </summary>
private void ScompressorBlkAdd(float[] In, float[] Out, float scale, int numSamples, ref TScomp b) {
    int i, bufidx, bufsize;
    float sum, gain, state, envelop, attackD, releaseD, tmpa, tmpb, diff_attack;
    bufidx = b.bufidx; bufsize = b.bufsize;
    sum = b.sum; envelop = b.envelop;
    float[] buffer = b.buffer;
    attackD = b.attackD; releaseD = b.releaseD;
    state = b.state;
    diff_attack = b.diff_attack;
    for (i = 0; i < numSamples; i++) {
        if (bufidx == bufsize-1) {bufidx = 0;} else {bufidx++;}
        sum -= buffer[bufidx];
        buffer[bufidx] = Mathf.Abs(In[i]);
        sum += buffer[bufidx];
        if (sum < 0.0f) sum = 0.0f;
        tmpa = sum/bufsize;
        if (tmpa > envelop) {tmpb = attackD;} else {tmpb = releaseD;}
        envelop = (1.0f-tmpb)*tmpa + tmpb*envelop;
        if (envelop < 50.0f) {
            envelop = 50.0f;
        }
        gain = Mathf.Pow(envelop/32767.0f, -0.1f);
        if (gain <= 0.0f) gain = 0.0f;
        state = state*0.1f + In[i]*gain*scale*0.9f;
        Out[i] += state;
    }
    b.bufidx = bufidx; b.bufsize = bufsize;
    b.sum = sum; b.envelop = envelop;
    b.state = state;
}
/// <summary>
/// Adds the temp buffers sample by sample onto L_in and R_in.
/// </summary>
private void MixTypeA_Add(float[] L_in, float[] R_in, float[] L_temp, float[] R_temp, int numSamples) {
    for (int i = 0; i < numSamples; i++) {
        L_in[i] += L_temp[i];
        R_in[i] += R_temp[i];
    }
}
/// <summary>
/// Each output is s1*own first input + s2*own second input + s3*opposite second input, so s3
/// cross-feeds the reverb between channels. L_in may alias L_1, as in SoulMateEffectSetereo,
/// because each index is read before it is written.
/// </summary>
private void MixTypeE_Add(float[] L_in, float[] R_in, float[] L_1, float[] R_1, float[] L_2, float[] R_2, float s1, float s2, float s3, int numSamples) {
    for (int i = 0; i < numSamples; i++) {
        float x0 = L_1[i]; float x1 = L_2[i];
        float y0 = R_1[i]; float y1 = R_2[i];
        L_in[i] = s1 * x0 + s2*x1 + s3*y1;
        R_in[i] = s1 * y0 + s2*y1 + s3*x1;
    }
}
/// <summary>
/// The &amp; masks wrap indices only when lD, rD and c.D are one less than a power of two. Each
/// output gets the opposite channel's history at two taps set by delay and delay+5, times -gain,
/// plus its own output history at an offset of delay*delay, times gain squared.
/// </summary>
private void RM_Cross(float[] inL, float[] inR, float[] outL, float[] outR, float gain, int delay, int num, Tdelay ld, Tdelay rd, TCross c) {
    float[] lw = ld.w; float[] rw;
    int lpos = ld.p; int rpos;
    int lD = ld.D; rw = rd.w;
    rpos = rd.p; int rD = rd.D;
    int i;
    float[] buf_s1 = c.ll; float[] buf_s2 = c.rr;
    int pos_s1 = c.pl; int pos_s2 = c.pr;
    int D = c.D;
    for (i = 0; i < num; i++) {
        float x_sl = inL[i];
        float x_sr = inR[i];
        lw[lpos] = x_sl;
        lpos--; if (lpos > lD) lpos -= lD+1; if (lpos < 0) lpos += lD + 1;
        float rr2 = lw[lpos+lD-delay+1 & lD];
        float rr1 = lw[lpos+lD-delay-5+1 & lD];
        rw[rpos] = x_sr;
        rpos--; if (rpos > rD) rpos -= rD+1; if (rpos < 0) rpos += rD + 1;
        float ll2 = rw[rpos+rD-delay+1 & rD];
        float ll1 = rw[rpos+rD-delay-5+1 & rD];
        outL[i] += -gain*ll2-gain*ll1;
        outR[i] += -gain*rr2-gain*rr1;
        outL[i] += (gain*gain)*buf_s1[pos_s1+delay*delay & D];
        outR[i] += (gain*gain)*buf_s2[pos_s2+delay*delay & D];
        buf_s1[pos_s1] = outL[i]; pos_s1--; buf_s2[pos_s2] = outR[i]; pos_s2--;
        if (pos_s1 < 0) pos_s1 += D+1; if (pos_s2 < 0) pos_s2 += D+1;
    }
    ld.p = lpos;
    rd.p = rpos;
    c.pl = pos_s1; c.pr = pos_s2;
}
/// <summary>
/// Copies the ten per-stage settings into the matching stage of both channels; as this runs at the
/// start of every block, changes to Ref_* apply from the next block. A changed Delay does not clear
/// the buffer, so the stage begins reading samples already stored in it.
/// </summary>
private void Update_Param() {
    for (int i = 0; i < 10; i++) {
        a2b[0,i].feedback = a2b[1,i].feedback = Ref_gain[i];
        a2b[0,i].Delay = a2b[1,i].Delay = (int)Ref_delay[i];
        a2b[0,i].amp = a2b[1,i].amp = Ref_Again[i];
    }
}
/// <summary>
/// Processes one interleaved stereo block in place: data[2i] is left, data[2i+1] right, len =
/// data.Length/2 frames, at most EFFECT_MAX_LEN. Samples are handled at the ±32767 scale and
/// divided back on output. mode true fades the processed sound in; mode false fades it out and then
/// leaves data unchanged, though every filter keeps running.
/// </summary>
public void SoulMateEffectSetereo(float[] data, bool mode){
	int i,len;
    float dt;
    float max_value = 32767.0f;
    len = data.Length/2;
    dt = 0.8f;
    // Input_gain is set to 1 here on every call, replacing whatever value the public field held.
    Input_gain = 1;
    Update_Param();
	for (i = 0; i < len; i++) {
			Pcm0_L[i] = data[2*i]*Input_gain*max_value;
            Pcm0_R[i] = data[2*i+1]*Input_gain*max_value;
            fcount++;
	}
    // Bass path: each channel runs through PSP0 then PSP1 (w = 0, so no cross mix), and half of
    // that result times BASS_gain is added back onto the dry signal.
    BiQuadMixBlk(Pcm0_L, Pcm0_R, Tem1_L, -0.0f, len, ref pl0);
    BiQuadMixBlk(Pcm0_R, Pcm0_L, Tem1_R, -0.0f, len, ref pr0);
    BiQuadMixBlk(Tem1_L, Tem1_R, Temp_L, 0.0f, len, ref pl1);
    BiQuadMixBlk(Tem1_R, Tem1_L, Temp_R, 0.0f, len, ref pr1);
    for (i = 0; i < len; i++) {
        Pcm0_L[i] += Temp_L[i]*0.5f*BASS_gain;
        Pcm0_R[i] += Temp_R[i]*0.5f*BASS_gain;
    }
    // BGMS keeps a copy of the bass-boosted signal for the compressor and Temp feeds the reverb;
    // Tem1 is cleared because the AddOut stages accumulate into it.
    for (i = 0; i < len; i++) {
        BGMS_L[i] = Pcm0_L[i]*1.0f+Pcm0_R[i]*0.0f;
        BGMS_R[i] = Pcm0_L[i]*0.0f+Pcm0_R[i]*1.0f;
        Temp_L[i] = Pcm0_L[i]*1.0f+Pcm0_R[i]*0.0f;
        Temp_R[i] = Pcm0_L[i]*0.0f+Pcm0_R[i]*1.0f;
        Tem1_L[i] = 0.0f; Tem1_R[i] = 0.0f; REV0_R[i] = 0.0f;
    }
    // Left reverb: stages 0 to 5 read Temp_L in parallel and are summed into Tem1_L, then stages 6
    // to 9 run in series through Tem2, Tem3 and Tem4 into REV0_L.
    AllpassBlkAddOut(Temp_L, Temp_R, Tem1_L, 0.0f, 1.0f, len, ref a2b[0,0]);
    AllpassBlkAddOut(Temp_L, Temp_R, Tem1_L, 0.0f, 1.0f, len, ref a2b[0,1]);
    AllpassBlkAddOut(Temp_L, Temp_R, Tem1_L, 0.0f, 1.0f, len, ref a2b[0,2]);
    AllpassBlkAddOut(Temp_L, Temp_R, Tem1_L, 0.0f, -0.5f, len, ref a2b[0,3]);
    AllpassBlkAddOut(Temp_L, Temp_R, Tem1_L, 0.0f, 1.0f, len, ref a2b[0,4]);
    AllpassBlkAddOut(Temp_L, Temp_R, Tem1_L, 0.0f, -0.5f, len, ref a2b[0,5]);
    AllpassBlkAddIn(Tem1_L, Temp_R, Tem2_L, 0.0f, 1.0f, len, ref a2b[0,6]);
    AllpassBlkAddIn(Tem2_L, Temp_R, Tem3_L, 0.0f, 1.0f, len, ref a2b[0,7]);
    AllpassBlkAddIn(Tem3_L, Temp_R, Tem4_L, 0.0f, 1.0f, len, ref a2b[0,8]);
    AllpassBlkAddIn(Tem4_L, Temp_R, REV0_L, 0.0f, 1.0f, len, ref a2b[0,9]);
    // Right reverb: the same structure with stages a2b[1,*] on Temp_R, ending in REV0_R.
    AllpassBlkAddOut(Temp_R, Temp_L, Tem1_R, 0.0f, 1.0f, len, ref a2b[1,0]);
    AllpassBlkAddOut(Temp_R, Temp_L, Tem1_R, 0.0f, 1.0f, len, ref a2b[1,1]);
    AllpassBlkAddOut(Temp_R, Temp_L, Tem1_R, 0.0f, -0.5f, len, ref a2b[1,2]);
    AllpassBlkAddOut(Temp_R, Temp_L, Tem1_R, 0.0f, 1.0f, len, ref a2b[1,3]);
    AllpassBlkAddOut(Temp_R, Temp_L, Tem1_R, 0.0f, -0.5f, len, ref a2b[1,4]);
    AllpassBlkAddOut(Temp_R, Temp_L, Tem1_R, 0.0f, 1.0f, len, ref a2b[1,5]);
    AllpassBlkAddIn(Tem1_R, Temp_L, Tem2_R, 0.0f, 1.0f, len, ref a2b[1,6]);
    AllpassBlkAddIn(Tem2_R, Temp_L, Tem3_R, 0.0f, 1.0f, len, ref a2b[1,7]);
    AllpassBlkAddIn(Tem3_R, Temp_L, Tem4_R, 0.0f, 1.0f, len, ref a2b[1,8]);
    AllpassBlkAddIn(Tem4_R, Temp_L, REV0_R, 0.0f, 1.0f, len, ref a2b[1,9]);
    for (i = 0; i < len; i++) {
    }
    // The reverb is low-passed with RefFlt_gain as coefficient and limited at unit scale before
    // mixing.
    LPF1D(ref REV0_L, ref REV0_R, ref REV0_L, ref REV0_R, RefFlt_gain, len);
    Blimit(ref REV0_L, ref REV0_R, ref REV0_L, ref REV0_R, 1.0f, len, ref limrevl0, ref limrevr0);
    // The compressor reads BGMS, taken before its own output is added, and adds onto Pcm0, so the
    // dry signal stays in the mix beside the compressed copy.
    ScompressorBlkAdd(BGMS_L, Pcm0_L, Comp_gain, len, ref scomp[0]);
    ScompressorBlkAdd(BGMS_R, Pcm0_R, Comp_gain, len, ref scomp[1]);
    // Final mix: Pcm0 = RefOrg_gain*dry + RefAdd_gain*same-side reverb + RefMix_gain*opposite
    // reverb, then the output limiters with input scale dt = 0.8.
    MixTypeE_Add(Pcm0_L, Pcm0_R, Pcm0_L, Pcm0_R, REV0_L, REV0_R, RefOrg_gain, RefAdd_gain, RefMix_gain, len);
    Blimit(ref Pcm0_L, ref Pcm0_R, ref Pcm0_L, ref Pcm0_R, dt, len, ref liml0, ref limr0);
    for (i = 0; i < len; i++) {
        fcount2++;
    }
    // Crossfade: output = ((H - s)*dry + s*processed)/H with H = hangoverSample and s =
    // startCount, where dry is the input still in data. Fading in, s grows by 2 per frame, so with
    // H = 44100 it is fully processed after 22050 frames, about 0.5 s; at s = 11025 the output is
    // 75% dry. Fading out, s drops by 1 per frame, taking 44100 frames.
    if (mode == true) {
        if (startCount < hangoverSample) {
            for (i = 0; i < len; i++) {
                data[2*i] = ((hangoverSample-startCount)*data[2*i]+startCount*(Pcm0_L[i]/max_value))/hangoverSample;
                data[2*i+1] = ((hangoverSample-startCount)*data[2*i+1]+startCount*(Pcm0_R[i]/max_value))/hangoverSample;
                startCount += 2;
                if (startCount > hangoverSample)
                startCount = hangoverSample;
            }
        } else {
            for (i = 0; i < len; i++) {
                data[2*i] = Pcm0_L[i]/max_value;
                data[2*i+1] = Pcm0_R[i]/max_value;
            }
        }
    } else {
        // Once startCount has reached 0 in this branch, data is left as the untouched input.
        if (startCount > 0) {
            for (i = 0; i < len; i++) {
                data[2*i] = ((hangoverSample-startCount)*data[2*i]+startCount*(Pcm0_L[i]/max_value))/hangoverSample;
                data[2*i+1] = ((hangoverSample-startCount)*data[2*i+1]+startCount*(Pcm0_R[i]/max_value))/hangoverSample;
                startCount--;
                if (startCount < 0)
                startCount = 0;
            }
        }
    }
    prev_mode = mode;
}
/// <summary>
/// Clears the running state of every filter, limiter, compressor and reverb stage plus the shared
/// low-pass state, keeping coefficients, tables and allocations; Init must have run, since it
/// allocates scomp and the delay buffers. startCount is not reset, so a fade in progress continues.
/// </summary>
public void SoulMate_Status_Init(){
    BiQuad_status_init(ref pl0);
    BiQuad_status_init(ref pr0);
    BiQuad_status_init(ref pl1);
    BiQuad_status_init(ref pr1);
    Tlimit_status_init(ref liml0);
    Tlimit_status_init(ref limr0);
    Tlimit_status_init(ref limrevl0);
    Tlimit_status_init(ref limrevr0);
    TScomp_status_init(ref scomp[0]);
    TScomp_status_init(ref scomp[1]);
    for (int i = 0; i < 2; i++) {
        for (int j = 0; j < 10; j++) {
            Reverb_status_init(ref a2b[i,j]);
        }
    }
    stateL = 0.0f; stateR = 0.0f;
}
/// <summary>
/// Builds every processing object at a fixed 44100 Hz; calling it again replaces all state and
/// buffers.
/// </summary>
private void SetEffectInit() {
	int i,j;
    int srate = 44100;
    // mode picks the param_table row, 0 being the first. Columns are attack and release in units
    // of 0.1 ms (times 0.0001*srate gives samples, so 1 becomes 4.41 samples), knee widths in dB,
    // threshold in dB, ratio, de-essing selector, window size and output scale in dB.
    int mode = 0;
    float[,] param_table = new float[,]{
            //  attk   rel    knW_L knW_H thr  ratio  depm_flg buf_size pm_stack
            {1,    30.0f, 5.0f,  5.0f,  -10.0f, 5.0f,  0,   1024,  -16},
            {1,    30.0f, 25.0f, 25.0f, -10.0f, 10.0f, 0,   1024,  -16},
            {1,    30.0f, 25.0f, 25.0f, -10.0f, 10.0f, 0,   1024,  -14},
            {1,    30.0f, 25.0f, 25.0f, -10.0f, 10.0f, 0,   1024,  -16},
        };
        Debug.Log("Unity : MS3D : AudioEffect Start");
        pl0 = new biquad();
        pr0 = new biquad();
        pl1 = new biquad();
        pr1 = new biquad();
        BiQuad_new(FilterType.PSP0, 0.0f, 0.0f, srate, 0.0f, ref pl0);
        BiQuad_new(FilterType.PSP0, 0.0f, 0.0f, srate, 0.0f, ref pr0);
        BiQuad_new(FilterType.PSP1, 0.0f, 0.0f, srate, 0.0f, ref pl1);
        BiQuad_new(FilterType.PSP1, 0.0f, 0.0f, srate, 0.0f, ref pr1);
        liml0 = new Tlimit();
        limr0 = new Tlimit();
        limrevl0 = new Tlimit();
        limrevr0 = new Tlimit();
        Tlimit_new(srate, HDF_1TBL_NUM, ref liml0);
        Tlimit_new(srate, HDF_1TBL_NUM, ref limr0);
        Tlimit_new(srate, HDF_1TBL_NUM, ref limrevl0);
        Tlimit_new(srate, HDF_1TBL_NUM, ref limrevr0);
        float attackD = param_table[mode,0]*0.0001f*srate;
        float releaseD = param_table[mode,1]*0.0001f*srate;
    float softL = param_table[mode,2];
    float softH = param_table[mode,3];
    float thr = param_table[mode,4];
    float ratio = param_table[mode,5];
    int deessing = (int)param_table[mode,6];
    int trmsize = (int)param_table[mode,7];
    float scale = param_table[mode,8];
    scomp = new TScomp[2];
    TScomp_new(attackD, releaseD, softL, softH, thr, ratio, deessing, trmsize, scale, ref scomp[0]);
    TScomp_new(attackD, releaseD, softL, softH, thr, ratio, deessing, trmsize, scale, ref scomp[1]);
    int k2;
    k2 = 3000;
    // All twenty reverb stages get a maximum delay of 3000 (a 3001-slot buffer) and start with
    // zero delay, feedback and amp until Update_Param copies the Ref_* arrays in.
    a2b = new reverb[2,10];
    for (i = 0; i < 2; i++) {
        for (j = 0; j < 10; j++) {
            Reverb_new(FilterType.ALLPASS2, 0.0f, 0.0f, srate, 0.0f, 0, k2, 0.000f, 0.0f, ref a2b[i,j]);
        }
    }
    // Each scratch buffer holds EFFECT_MAX_LEN frames, which bounds the block size
    // SoulMateEffectSetereo accepts.
    Pcm0_L = new float[EFFECT_MAX_LEN];
    Pcm0_R = new float[EFFECT_MAX_LEN];
    Temp_L = new float[EFFECT_MAX_LEN];
    Temp_R = new float[EFFECT_MAX_LEN];
    Tem1_L = new float[EFFECT_MAX_LEN];
    Tem1_R = new float[EFFECT_MAX_LEN];
    Tem2_L = new float[EFFECT_MAX_LEN];
    Tem2_R = new float[EFFECT_MAX_LEN];
    Tem3_L = new float[EFFECT_MAX_LEN];
    Tem3_R = new float[EFFECT_MAX_LEN];
    Tem4_L = new float[EFFECT_MAX_LEN];
    Tem4_R = new float[EFFECT_MAX_LEN];
    BGMS_L = new float[EFFECT_MAX_LEN];
    BGMS_R = new float[EFFECT_MAX_LEN];
    TREB_L = new float[EFFECT_MAX_LEN];
    TREB_R = new float[EFFECT_MAX_LEN];
    REV0_L = new float[EFFECT_MAX_LEN];
    REV0_R = new float[EFFECT_MAX_LEN];
}
/// <summary>
/// Must be called before SoulMateEffectSetereo or SoulMate_Status_Init, which rely on the arrays it
/// allocates.
/// </summary>
public void Init() {
    SetEffectInit();    
}
/// <summary>
/// Resets the static frame counters that SoulMateEffectSetereo increments, fcount while reading
/// input and fcount2 after limiting; the reset applies to all instances.
/// </summary>
public void fcount_zero() {
    fcount = 0; fcount2 = 0;
}
}
