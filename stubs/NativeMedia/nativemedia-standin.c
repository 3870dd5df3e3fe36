/*
 * Stand-in for the native media libraries the SOLTADEX library calls through DllImport and that
 * these Linux machines lack:
 *   TelrorixCodecs.dll   (video codec engine, colour conversions, Speex)
 *   libTelrorixMedia.so  (Speex, audio input/output with echo cancelling)
 *   VideoEngineCore.dll  (MPEG-4 codec, the xvid_global/xvid_encore/xvid_decore entry points)
 *   AudioEngineCore.dll  (Speex codec with one global state, H.264 encoder/decoder)
 *   dxbase.dll           (audio input with echo cancelling)
 *   libOraycnMedia.so    (Linux camera capture)
 * All of them are served by this one library (see SOLTADEX.dll.config beside it). It only lets the
 * code run end to end: the camera delivers frames of the size asked for, made from a moving
 * pattern; the audio input delivers 20 ms blocks of a tone at the rate asked for; the speaker plays
 * nothing. The "codecs" do no compression worth the name: a video frame is stored as a small header
 * plus its YUV 4:2:0 planes, audio as a small header plus one mu-law byte per sample, and each
 * decoder restores the frame or the samples from that. The licence dongle gets nothing here.
 *
 * Conventions: a C# bool is a 4-byte int here; "RGBA32"/"RGB24" pixels are laid out in memory as
 * B,G,R(,A) like a Windows bitmap (swapColors gives R,G,B); rows are top-down, stride = width * bpp.
 */
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define API __attribute__((visibility("default")))
typedef uint8_t u8;

/* ---------- pixels ---------- */

static u8 clamp8(int v) { return v < 0 ? 0 : v > 255 ? 255 : (u8)v; }

static void yuv_to_px(int y, int u, int v, u8 *p, int bpp, int rgb) {
    int c = y - 16, d = u - 128, e = v - 128;
    u8 r = clamp8((298 * c + 409 * e + 128) >> 8);
    u8 g = clamp8((298 * c - 100 * d - 208 * e + 128) >> 8);
    u8 b = clamp8((298 * c + 516 * d + 128) >> 8);
    p[0] = rgb ? r : b; p[1] = g; p[2] = rgb ? b : r;
    if (bpp == 4) p[3] = 255;
}

/* A frame stored as I420 in one block: Y (w*h), then U and V ((w+1)/2 * (h+1)/2 each). */
static int i420_size(int w, int h) { return w * h + 2 * ((w + 1) / 2) * ((h + 1) / 2); }

/* Packed 24/32-bit pixels (stride bytes per row) to I420; flip reads the rows bottom-up. */
static void packed_to_i420(const u8 *src, int stride, int w, int h, int bpp, int rgb, int flip, u8 *dst) {
    int cw = (w + 1) / 2, ch = (h + 1) / 2;
    u8 *U = dst + w * h, *V = U + cw * ch;
    for (int y = 0; y < h; y++) {
        const u8 *row = src + (size_t)(flip ? h - 1 - y : y) * stride;
        for (int x = 0; x < w; x++) {
            const u8 *p = row + x * bpp;
            int r = rgb ? p[0] : p[2], g = p[1], b = rgb ? p[2] : p[0];
            dst[y * w + x] = (u8)(((66 * r + 129 * g + 25 * b + 128) >> 8) + 16);
            if (!(x & 1) && !(y & 1)) {
                U[(y / 2) * cw + x / 2] = (u8)(((-38 * r - 74 * g + 112 * b + 128) >> 8) + 128);
                V[(y / 2) * cw + x / 2] = (u8)(((112 * r - 94 * g - 18 * b + 128) >> 8) + 128);
            }
        }
    }
}

static void i420_to_packed(const u8 *src, int w, int h, u8 *dst, int stride, int bpp, int rgb, int flip) {
    int cw = (w + 1) / 2, ch = (h + 1) / 2;
    const u8 *U = src + w * h, *V = U + cw * ch;
    for (int y = 0; y < h; y++) {
        u8 *row = dst + (size_t)(flip ? h - 1 - y : y) * stride;
        for (int x = 0; x < w; x++)
            yuv_to_px(src[y * w + x], U[(y / 2) * cw + x / 2], V[(y / 2) * cw + x / 2], row + x * bpp, bpp, rgb);
    }
}

static void yuy2_to_packed(int w, int h, const u8 *in, u8 *out, int bpp, int flipV, int flipH, int rgb) {
    for (int y = 0; y < h; y++) {
        const u8 *src = in + (size_t)y * w * 2;
        u8 *row = out + (size_t)(flipV ? h - 1 - y : y) * w * bpp;
        for (int x = 0; x < w; x++) {
            const u8 *pair = src + (x / 2) * 4;
            int tx = flipH ? w - 1 - x : x;
            yuv_to_px(pair[(x & 1) ? 2 : 0], pair[1], pair[3], row + tx * bpp, bpp, rgb);
        }
    }
}

/* ---------- the stand-in video "bitstream": header + I420 ---------- */

#define VHDR 16
/* An H.264 start code and IDR slice header: each frame stands alone, so each is a key frame. */
static const u8 VMAGIC[4] = {0, 0, 1, 0x65};

static int vframe_write(u8 *out, int w, int h) {  /* header; the caller fills out+VHDR */
    memcpy(out, VMAGIC, 4);
    memcpy(out + 4, &w, 4); memcpy(out + 8, &h, 4);
    out[12] = 1; out[13] = out[14] = out[15] = 0;   /* every frame is a key frame */
    return VHDR + i420_size(w, h);
}

/* Returns the I420 payload, setting *w and *h, or NULL when in is not one of our frames. */
static const u8 *vframe_read(const u8 *in, int len, int *w, int *h) {
    if (!in || len < VHDR || memcmp(in, VMAGIC, 4)) return NULL;
    memcpy(w, in + 4, 4); memcpy(h, in + 8, 4);
    if (*w <= 0 || *h <= 0 || *w > 16384 || *h > 16384 || len < VHDR + i420_size(*w, *h)) return NULL;
    return in + VHDR;
}

/* ---------- TelrorixCodecs.dll: video codecs and conversions ---------- */

typedef struct { int w, h, flip, rgba; } vcodec;

static vcodec *vcodec_new(int w, int h, int flip, int rgba) {
    if (w <= 0 || h <= 0) return NULL;
    vcodec *c = calloc(1, sizeof *c);
    c->w = w; c->h = h; c->flip = flip; c->rgba = rgba;
    return c;
}

static int last_error;
API int GetLastErrorCode(void) { return last_error; }
API int GetCpuList(int *gpuTypes) { (void)gpuTypes; return 0; }   /* no GPU: nothing written */

API void *VideoEncoderOpen(int codec, int w, int h, int fps, int bitRate, int keyInt, int quant, int flip, int rgbaInput) {
    (void)codec; (void)fps; (void)bitRate; (void)keyInt; (void)quant;
    vcodec *c = vcodec_new(w, h, flip, rgbaInput);
    last_error = c ? 0 : -3;
    return c;
}
API void *VideoEncoderOpen2(int useHw, int gpu, int codec, int w, int h, int fps, int bitRate, int keyInt, int quant, int flip, int rgbaInput) {
    (void)useHw; (void)gpu;
    return VideoEncoderOpen(codec, w, h, fps, bitRate, keyInt, quant, flip, rgbaInput);
}
API void VideoEncoderClose(void *c) { free(c); }

/* *outLen: in = capacity of out (<= 0: trusted to be big enough), out = bytes written. */
static int vencode(vcodec *c, const u8 *in, int inLen, u8 *out, int *outLen, int yuv) {
    int need = VHDR + i420_size(c ? c->w : 0, c ? c->h : 0);
    if (!c || !in || !out || !outLen) { last_error = -1; return 0; }
    if (inLen < (yuv ? i420_size(c->w, c->h) : c->w * c->h * 4) || (*outLen > 0 && *outLen < need)) {
        last_error = -3; *outLen = 0; return 0;
    }
    vframe_write(out, c->w, c->h);
    if (yuv) memcpy(out + VHDR, in, i420_size(c->w, c->h));
    else packed_to_i420(in, c->w * 4, c->w, c->h, 4, 0, c->flip, out + VHDR);
    *outLen = need; last_error = 0;
    return 1;
}
API int VideoEncodeRGBA32(vcodec *c, const u8 *in, int inLen, int forceKey, u8 *out, int *outLen) {
    (void)forceKey; return vencode(c, in, inLen, out, outLen, 0);
}
API int VideoEncodeYUV420P(vcodec *c, const u8 *in, int inLen, int forceKey, u8 *out, int *outLen) {
    (void)forceKey; return vencode(c, in, inLen, out, outLen, 1);
}

API void *VideoDecoderOpen(int codec, int w, int h, int threads, int flip, int rgbaOutput) {
    (void)codec; (void)threads;
    vcodec *c = vcodec_new(w > 0 ? w : 1, h > 0 ? h : 1, flip, rgbaOutput);
    last_error = 0;
    return c;
}
API void *VideoDecoderOpen2(void *wnd, int gpu, int codec, int w, int h, int threads, int flip, int rgbaOutput) {
    (void)wnd; (void)gpu;
    return VideoDecoderOpen(codec, w, h, threads, flip, rgbaOutput);
}
API void VideoDecoderChangeRenderRegion(void *c, int l, int t, int w, int h) { (void)c; (void)l; (void)t; (void)w; (void)h; }
API void VideoDecoderClose(void *c) { free(c); }

/* Output: the frame's width*height*4 bytes, B,G,R,A. *outLen as for encoding. */
API int VideoDecodeToRGBA32(vcodec *c, const u8 *in, int inLen, u8 *out, int *outLen) {
    int w, h;
    const u8 *yuv = vframe_read(in, inLen, &w, &h);
    if (!c || !yuv || !out || !outLen || (*outLen > 0 && *outLen < w * h * 4)) {
        last_error = -3; if (outLen) *outLen = 0; return 0;
    }
    i420_to_packed(yuv, w, h, out, w * 4, 4, 0, c->flip);
    *outLen = w * h * 4; last_error = 0;
    return 1;
}

/* MJPEG: real JPEG is not decoded; only frames in the stand-in format are (others: false). */
API void *OpenMJpegDecoder(int w, int h, int flip, int rgbaOutput) { return vcodec_new(w, h, flip, rgbaOutput); }
API void CloseMJpegDecoder(void *c) { free(c); }
API int DecodeMJpegToRGBA32(vcodec *c, const u8 *in, int inLen, int flip, u8 *out, u8 *buffer) {
    int w, h;
    const u8 *yuv = vframe_read(in, inLen, &w, &h);
    (void)buffer;
    if (!c || !yuv || !out || w != c->w || h != c->h) return 0;
    i420_to_packed(yuv, w, h, out, w * 4, 4, 0, flip);
    return 1;
}

API void ConvertYUY2toRGB24(int w, int h, const u8 *in, u8 *out, int flipV, int flipH) {
    yuy2_to_packed(w, h, in, out, 3, flipV, flipH, 0);
}
API void ConvertYUY2toRGBA32(int w, int h, const u8 *in, u8 *out, u8 *buffer, int flipV, int flipH, int swap) {
    (void)buffer; yuy2_to_packed(w, h, in, out, 4, flipV, flipH, swap);
}

/* ---------- audio "codec": header + one mu-law byte per 16-bit sample ---------- */

#define AHDR 4
static u8 ulaw_enc(int16_t s) {
    int sign = s < 0 ? 0x80 : 0, m = s < 0 ? -(int)s : s, exp = 7;
    if (m > 32635) m = 32635;
    m += 0x84;
    while (exp > 0 && !(m & (0x4000 >> (7 - exp)))) exp--;
    return (u8)~(sign | (exp << 4) | ((m >> (exp + 3)) & 0x0F));
}
static int16_t ulaw_dec(u8 u) {
    u = (u8)~u;
    int m = ((((u & 0x0F) << 3) + 0x84) << ((u >> 4) & 7)) - 0x84;
    return (int16_t)((u & 0x80) ? -m : m);
}
static int aencode(const int16_t *pcm, int n, u8 *out) {
    out[0] = 'S'; out[1] = 'A'; out[2] = (u8)(n & 0xFF); out[3] = (u8)(n >> 8);
    for (int i = 0; i < n; i++) out[AHDR + i] = ulaw_enc(pcm[i]);
    return AHDR + n;
}
/* Writes at most max samples; anything not decodable (or missing) becomes silence. */
static void adecode(const u8 *in, int len, int16_t *pcm, int max) {
    int n = 0;
    if (in && len >= AHDR && in[0] == 'S' && in[1] == 'A') n = in[2] | (in[3] << 8);
    if (n > len - AHDR) n = len > AHDR ? len - AHDR : 0;
    if (n > max) n = max;
    for (int i = 0; i < n; i++) pcm[i] = ulaw_dec(in[AHDR + i]);
    for (int i = n; i < max; i++) pcm[i] = 0;
}

/* Speex handles (TelrorixCodecs.dll and libTelrorixMedia.so). frameSize is taken as samples
 * when it is 20 ms at sampleRate (rate/50) and as bytes otherwise; 0 means 20 ms. */
typedef struct { int samples; } speex;
static speex *speex_new(int rate, int frameSize) {
    speex *s = calloc(1, sizeof *s);
    if (rate <= 0) rate = 16000;
    s->samples = frameSize <= 0 || frameSize * 50 == rate ? rate / 50 : frameSize / 2;
    return s;
}
API void *SpeexEncoderInitialize2(int rate, int quality, int complexity, int frameSize, int vbr, int denoise) {
    (void)quality; (void)complexity; (void)vbr; (void)denoise;
    return speex_new(rate, frameSize);
}
API void SpeexEncoderDispose(speex *s) { free(s); }
/* input: one frame; output must hold 4 + samples bytes; returns bytes written. */
API int SpeexEncode2(speex *s, const u8 *input, u8 *output) {
    if (!s || !input || !output) return 0;
    return aencode((const int16_t *)input, s->samples, output);
}
API void *SpeexDecoderInitialize2(int rate, int frameSize) { return speex_new(rate, frameSize); }
API void SpeexDecoderDispose(speex *s) { free(s); }
API void SpeexDecode2(speex *s, const u8 *input, int len, u8 *output) {
    if (s && output) adecode(input, len, (int16_t *)output, s->samples);
}

/* AudioEngineCore.dll: one global Speex codec; frames are sampleRate/50 samples. */
static int g_samples = 160, g_encodedMax = 200;
API void InitializeSpeex(int rate, int encodedFrameSize, int wideBand) {
    (void)wideBand;
    g_samples = rate > 0 ? rate / 50 : 160;
    g_encodedMax = encodedFrameSize;
}
API void InitializeEncoder(int quality) { (void)quality; }
API void InitializeDecoder(void) {}
API void DisposeEncoder(void) {}
API void DisposeDecoder(void) {}
API void SilenceDetect(int on) { (void)on; }
API int Encode(const int16_t *pcm, u8 *dst) {
    if (!pcm || !dst || (g_encodedMax > 0 && AHDR + g_samples > g_encodedMax)) return 0;
    return aencode(pcm, g_samples, dst);
}
API void Decode(int len, const u8 *encoded, int16_t *pcm) { if (pcm) adecode(encoded, len, pcm, g_samples); }

/* ---------- AudioEngineCore.dll: H.264 (StdCall = the only convention on x86-64) ---------- */
/* Create(width, height, ...): Encode takes I420 of that size, writes header + I420, *outLen = bytes,
 * *frameType = 1 (key). Decode writes the I420 frame back, *outLen = its bytes. */
typedef struct { int w, h; } h264;
API void *H264Encoder_Create(int w, int h, int a, int b, int c, int d) {
    (void)a; (void)b; (void)c; (void)d;
    if (w <= 0 || h <= 0) return NULL;
    h264 *e = calloc(1, sizeof *e); e->w = w; e->h = h; return e;
}
API void H264Encoder_Delete(void *e) { free(e); }
API void H264Encoder_RGB2YUV420(const u8 *rgb24, int w, int h, u8 *yuv) {
    if (rgb24 && yuv) packed_to_i420(rgb24, w * 3, w, h, 3, 0, 0, yuv);
}
API void H264Encoder_Encode(h264 *e, const u8 *yuv, u8 *out, int *outLen, int *frameType) {
    int need = e ? VHDR + i420_size(e->w, e->h) : 0;
    if (!e || !yuv || !out || !outLen || (*outLen > 0 && *outLen < need)) { if (outLen) *outLen = 0; return; }
    vframe_write(out, e->w, e->h);
    memcpy(out + VHDR, yuv, i420_size(e->w, e->h));
    *outLen = need;
    if (frameType) *frameType = 1;
}
API void *H264Dec_Create(int w, int h) { h264 *d = calloc(1, sizeof *d); d->w = w; d->h = h; return d; }
API void H264Dec_Delete(void *d) { free(d); }
API void H264Dec_Decode(h264 *d, const u8 *in, int len, u8 *out, int *outLen) {
    int w, h;
    const u8 *yuv = vframe_read(in, len, &w, &h);
    if (!d || !yuv || !out || !outLen || (*outLen > 0 && *outLen < i420_size(w, h))) { if (outLen) *outLen = 0; return; }
    memcpy(out, yuv, i420_size(w, h));
    *outLen = i420_size(w, h);
}

/* ---------- VideoEngineCore.dll: the xvidcore API (struct layouts as in xvid.h 1.x) ---------- */
typedef struct { int csp; void *plane[4]; int stride[4]; } xvid_image;
typedef struct { int version, width, height; void *handle; int fourcc, num_threads; } xvid_dec_create;
typedef struct { int version, general; void *bitstream; int length; xvid_image output; int brightness; } xvid_dec_frame;
typedef struct { int version, type; int general, a, b, c, d, e; } xvid_dec_stats;
typedef struct { int version, profile, width, height, num_zones; void *zones; int num_plugins; void *plugins;
                 int num_threads, max_bframes, global, fincr, fbase, max_key_interval, frame_drop_ratio,
                 bquant_ratio, bquant_offset, min_quant[3], max_quant[3]; void *handle; } xvid_enc_create;
typedef struct { int version, vol_flags; void *intra, *inter; int par, par_width, par_height, fincr, vop_flags, motion;
                 xvid_image input; int type, quant, bframe_threshold; void *bitstream; int length, out_flags; } xvid_enc_frame;
typedef struct { int version, type, quant, vol_flags, vop_flags, length, hlength; } xvid_enc_stats;
enum { CSP_PLANAR = 1, CSP_I420 = 2, CSP_YV12 = 4, CSP_BGRA = 64, CSP_RGBA = 256, CSP_BGR = 512, CSP_NULL = 1 << 14 };

static int xvid_packed(int csp, int *rgb) { /* bytes per pixel of a packed csp, 0 for planar */
    *rgb = (csp & CSP_RGBA) != 0;
    return (csp & (CSP_BGRA | CSP_RGBA)) ? 4 : (csp & CSP_BGR) ? 3 : 0;
}
static void xvid_planes(const xvid_image *im, int w, int h, u8 *yuv, int toImage) {
    int cw = (w + 1) / 2, ch = (h + 1) / 2, yv12 = (im->csp & CSP_YV12) != 0;
    u8 *dst[3] = {yuv, yuv + w * h, yuv + w * h + cw * ch};
    for (int p = 0; p < 3; p++) {
        int ip = p == 0 ? 0 : (yv12 ? 3 - p : p), pw = p ? cw : w, ph = p ? ch : h;
        int stride = im->stride[ip] > 0 ? im->stride[ip] : pw;
        u8 *img = im->plane[ip];
        if (!img) continue;
        for (int y = 0; y < ph; y++) {
            if (toImage) memcpy(img + (size_t)y * stride, dst[p] + y * pw, pw);
            else memcpy(dst[p] + y * pw, img + (size_t)y * stride, pw);
        }
    }
}

API int xvid_global(void *h, int opt, void *p1, void *p2) { (void)h; (void)p1; (void)p2; return opt >= 0 && opt <= 2 ? 0 : -1; }

API int xvid_encore(void *handle, int opt, void *p1, void *p2) {
    if (opt == 0) { /* create */
        xvid_enc_create *c = p1;
        if (!c || c->width <= 0 || c->height <= 0) return -3;
        h264 *e = calloc(1, sizeof *e); e->w = c->width; e->h = c->height; c->handle = e;
        return 0;
    }
    if (opt == 1) { free(handle); return 0; }
    if (opt != 2 || !handle || !p1) return -1;
    h264 *e = handle; xvid_enc_frame *f = p1; int rgb, bpp = xvid_packed(f->input.csp, &rgb);
    int need = VHDR + i420_size(e->w, e->h);
    if (f->input.csp == CSP_NULL || !f->input.plane[0]) return 0;
    if (!f->bitstream || (f->length > 0 && f->length < need)) return -1;
    vframe_write(f->bitstream, e->w, e->h);
    if (bpp) packed_to_i420(f->input.plane[0], f->input.stride[0] > 0 ? f->input.stride[0] : e->w * bpp,
                            e->w, e->h, bpp, rgb, (f->input.csp & (1u << 31)) != 0, (u8 *)f->bitstream + VHDR);
    else xvid_planes(&f->input, e->w, e->h, (u8 *)f->bitstream + VHDR, 0);
    f->out_flags = 2;   /* XVID_KEYFRAME */
    if (p2) { xvid_enc_stats *s = p2; s->type = 1; s->quant = 2; s->length = need; s->hlength = VHDR; }
    return need;
}

API int xvid_decore(void *handle, int opt, void *p1, void *p2) {
    if (opt == 0) { xvid_dec_create *c = p1; if (!c) return -1; c->handle = calloc(1, sizeof(h264)); return 0; }
    if (opt == 1) { free(handle); return 0; }
    if (opt != 2 || !handle || !p1) return -1;
    xvid_dec_frame *f = p1; int w, h, rgb, bpp = xvid_packed(f->output.csp, &rgb);
    const u8 *yuv = vframe_read(f->bitstream, f->length, &w, &h);
    if (!yuv) return f->length > 0 ? -3 : 0;
    if (f->output.csp != CSP_NULL && f->output.plane[0]) {
        if (bpp) i420_to_packed(yuv, w, h, f->output.plane[0], f->output.stride[0] > 0 ? f->output.stride[0] : w * bpp,
                                bpp, rgb, (f->output.csp & (1u << 31)) != 0);
        else xvid_planes(&f->output, w, h, (u8 *)yuv, 1);
    }
    if (p2) { xvid_dec_stats *s = p2; s->type = 1; s->general = 0; }
    return VHDR + i420_size(w, h);
}

/* ---------- callbacks into the managed side ----------
 * Mono keeps a native thread that called into managed code attached as a foreground thread, and
 * then waits for it at exit: a capture loop left running would hang the process. So each callback
 * runs on a short-lived thread of its own, which Mono detaches when it ends. */
typedef struct { void (*fn)(void *); void *arg; } cb_call;
static void *cb_thread(void *p) { cb_call *c = p; c->fn(c->arg); return NULL; }
static void call_on_own_thread(void (*fn)(void *), void *arg) {
    cb_call c = {fn, arg};
    pthread_t t;
    if (pthread_create(&t, NULL, cb_thread, &c) == 0) pthread_join(t, NULL);
}

/* ---------- libOraycnMedia.so: camera ---------- */

typedef void (*frame_cb)(void *rgba32, int len);
typedef struct { pthread_t th; pthread_mutex_t mu; int w, h, fps, running, started; frame_cb cb; } camera;
typedef struct { int width, height, frameRate; } camera_capacity;   /* SOLTADEX.Linux.CameraCapacity */

static void sleep_until(struct timespec *t, long ns) {
    t->tv_nsec += ns;
    while (t->tv_nsec >= 1000000000L) { t->tv_nsec -= 1000000000L; t->tv_sec++; }
    clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, t, NULL);
}

typedef struct { frame_cb cb; u8 *px; int len; } frame_call;
static void frame_deliver(void *p) { frame_call *f = p; f->cb(f->px, f->len); }

static void *camera_loop(void *arg) {
    camera *c = arg;
    u8 *px = malloc((size_t)c->w * c->h * 4);
    struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t);
    for (int n = 0;; n++) {
        pthread_mutex_lock(&c->mu);
        int run = c->running, fps = c->fps > 0 ? c->fps : 15;
        pthread_mutex_unlock(&c->mu);
        if (!run) break;
        int bar = (n * 4) % c->w;                    /* a bar sweeping over a shifting gradient */
        for (int y = 0; y < c->h; y++)
            for (int x = 0; x < c->w; x++) {
                u8 *p = px + ((size_t)y * c->w + x) * 4;
                int on = x >= bar && x < bar + 8;
                p[0] = on ? 255 : (u8)(x + n); p[1] = on ? 255 : (u8)(y + 2 * n); p[2] = on ? 255 : (u8)((x + y) / 2); p[3] = 255;
            }
        frame_call f = {c->cb, px, c->w * c->h * 4};
        if (c->cb) call_on_own_thread(frame_deliver, &f);
        sleep_until(&t, 1000000000L / fps);
    }
    free(px);
    return NULL;
}

/* error: 0 when the camera opened, -1 for a camera the machine lacks (all but index 0) or an unusable size. */
API void *VideoCapInit(int index, int fps, int w, int h, frame_cb cb, int *error) {
    if (index != 0 || w <= 0 || h <= 0) { if (error) *error = -1; return NULL; }
    camera *c = calloc(1, sizeof *c);
    pthread_mutex_init(&c->mu, NULL);
    c->w = w; c->h = h; c->fps = fps; c->cb = cb;
    if (error) *error = 0;
    return c;
}
static void camera_stop(camera *c) {
    pthread_mutex_lock(&c->mu); int was = c->started; c->running = 0; c->started = 0; pthread_mutex_unlock(&c->mu);
    if (was) pthread_join(c->th, NULL);
}
API int VideoCapStart(camera *c) {
    if (!c) return 0;
    if (c->started) return 1;
    c->running = c->started = 1;
    if (pthread_create(&c->th, NULL, camera_loop, c) == 0) return 1;
    c->running = c->started = 0;
    return 0;
}
API void VideoCapStop(camera *c) { if (c) camera_stop(c); }
API void VideoCapRelease(camera *c) { if (c) { camera_stop(c); pthread_mutex_destroy(&c->mu); free(c); } }
API void VideoChangeFps(camera *c, int fps) { if (c && fps > 0) { pthread_mutex_lock(&c->mu); c->fps = fps; pthread_mutex_unlock(&c->mu); } }
/* count: in = capacity of caps, out = entries written. The machine has one camera, index 0. */
API int GetCameraCapacity(int index, camera_capacity *caps, int *count) {
    static const camera_capacity all[] = {{640, 480, 30}, {320, 240, 30}, {1280, 720, 30}};
    int n = 0;
    if (!count) return 0;
    if (index != 0) { *count = 0; return 0; }
    for (; caps && n < *count && n < 3; n++) caps[n] = all[n];
    *count = n;
    return 1;
}

/* ---------- libTelrorixMedia.so / dxbase.dll: audio input with echo cancelling ---------- */
/* Init(capture, render): while started, a thread calls capture(block, &len, timestampMs) every
 * 20 ms with a 440 Hz tone, 16-bit, at the rate/channels set by MyAudioAECSetSoundDevices
 * (third argument packed as rate << 16 | bits << 8 | channels; 0 gives 16000 Hz mono). For
 * dxbase.dll the same call lets the managed side fill the block instead. After each block the
 * speaker asks the render callback, render(block, &len) with len the block's size, for as much
 * audio to play (the echo reference); the stand-in speaker then drops it. */
typedef void (*capture_cb)(void *pcm, int *len, long long ts);
typedef void (*render_cb)(void *pcm, int *len);
static struct { pthread_mutex_t mu; pthread_t th; capture_cb cap; void *render; unsigned fmt; int running, started; } aud = {.mu = PTHREAD_MUTEX_INITIALIZER};

typedef struct { capture_cb cb; void *pcm; int len; long long ts; } audio_call;
static void audio_deliver(void *p) { audio_call *a = p; a->cb(a->pcm, &a->len, a->ts); }
typedef struct { render_cb cb; void *pcm; int len; } render_call;
static void render_deliver(void *p) { render_call *r = p; r->cb(r->pcm, &r->len); }

static void *audio_loop(void *arg) {
    (void)arg;
    unsigned fmt = aud.fmt;
    int rate = (int)(fmt >> 16), ch = (int)(fmt & 0xFF);
    if (rate <= 0) rate = 16000;
    if (ch <= 0) ch = 1;
    int frames = rate / 50, bytes = frames * ch * 2;
    int16_t *buf = malloc((size_t)bytes), *play = malloc((size_t)bytes);
    struct timespec t, t0; clock_gettime(CLOCK_MONOTONIC, &t); t0 = t;
    for (long long k = 0;; ) {
        pthread_mutex_lock(&aud.mu); int run = aud.running; capture_cb cb = aud.cap; render_cb rd = (render_cb)aud.render; pthread_mutex_unlock(&aud.mu);
        if (!run) break;
        for (int i = 0; i < frames; i++, k++)
            for (int c = 0; c < ch; c++) buf[i * ch + c] = (int16_t)(8000 * sin(2 * M_PI * 440.0 * k / rate));
        audio_call a = {cb, buf, bytes, (t.tv_sec - t0.tv_sec) * 1000LL + (t.tv_nsec - t0.tv_nsec) / 1000000};
        if (cb) call_on_own_thread(audio_deliver, &a);
        render_call r = {rd, play, bytes};
        if (rd) call_on_own_thread(render_deliver, &r);
        sleep_until(&t, 20000000L);
    }
    free(buf);
    free(play);
    return NULL;
}

API int MyAudioAECSetOpitons(int a, int b, int c, int d, int e) { (void)a; (void)b; (void)c; (void)d; (void)e; return 1; }
API int MyAudioAECSetSoundDevices(int a, int b, unsigned fmt) {
    (void)a; (void)b;
    pthread_mutex_lock(&aud.mu); aud.fmt = fmt; pthread_mutex_unlock(&aud.mu);
    return 1;
}
API int MyAudioAECInit(void *capture, void *render) {
    pthread_mutex_lock(&aud.mu); aud.cap = (capture_cb)capture; aud.render = render; pthread_mutex_unlock(&aud.mu);
    return 1;
}
API int MyAudioAECStart(void) {
    pthread_mutex_lock(&aud.mu);
    int ok = 1;
    if (!aud.started) {
        aud.running = aud.started = 1;
        if (pthread_create(&aud.th, NULL, audio_loop, NULL)) aud.running = aud.started = ok = 0;
    }
    pthread_mutex_unlock(&aud.mu);
    return ok;
}
/* Returns the device state: bit 0 microphone valid, bit 1 speaker valid. */
API int MyAudioAECStart2(void) { return MyAudioAECStart() ? 3 : 0; }
API int MyAudioAECStop(void) {
    pthread_mutex_lock(&aud.mu); int was = aud.started; aud.running = aud.started = 0; pthread_mutex_unlock(&aud.mu);
    if (was) pthread_join(aud.th, NULL);
    return 1;
}
API int MyAudioAECExit(void) {
    MyAudioAECStop();
    pthread_mutex_lock(&aud.mu); aud.cap = NULL; aud.render = NULL; pthread_mutex_unlock(&aud.mu);
    return 1;
}
/* The name buffer's size is not passed, so nothing is written into it. */
API int MyAudioGetInDeviceName(void *name) { (void)name; return 0; }
