/*
 * Stand-in for the Windows multimedia library (winmm.dll) on a machine with no speaker or
 * microphone: mciSendStringA answers the MCI strings Sound and RecordAudioForm send.
 *   open "file" type mpegvideo alias A   the file must exist; its playing time is read from it
 *   open new type waveaudio alias A      a recorder (11025 Hz, 8 bit, mono, as MCI's default)
 *   play A wait                          lasts the MP3's playing time, or until stop/close
 *   record A / stop A                    the recording holds silence for the time recorded
 *   save A "file"                        writes the recording as a PCM WAV file
 *   close A
 * Built by the build as libwinmm.so beside the .exe; Mono maps winmm.dll to it.
 */
#include <errno.h>
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

#define MCIERR_UNRECOGNIZED_COMMAND 261
#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_OUT_OF_MEMORY 264
#define MCIERR_FILE_NOT_FOUND 275
#define MCIERR_FILE_NOT_SAVED 286
#define MCIERR_DUPLICATE_ALIAS 289
#define RATE 11025

struct device {
	int gen;              /* 0 for a free slot; changes on every open */
	char alias[256];
	long play_ms;         /* MP3 playing time */
	int stop;             /* stop asked while playing */
	int recording;
	double record_start;
	double recorded;      /* seconds */
};

static struct device devices[16];
static int next_gen;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;

static double now(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_REALTIME, &ts);
	return ts.tv_sec + ts.tv_nsec / 1e9;
}

/* Splits at spaces, keeps "quoted strings" whole and turns backslashes into slashes. */
static int split(const char *cmd, char *buf, char **words, int max)
{
	int n = 0;
	while (*cmd && n < max) {
		while (*cmd == ' ')
			cmd++;
		if (!*cmd)
			break;
		words[n++] = buf;
		int quoted = *cmd == '"';
		if (quoted)
			cmd++;
		while (*cmd && (quoted ? *cmd != '"' : *cmd != ' '))
			*buf++ = *cmd == '\\' ? '/' : *cmd, cmd++;
		if (quoted && *cmd)
			cmd++;
		*buf++ = 0;
	}
	return n;
}

static struct device *find(const char *alias)
{
	for (int i = 0; i < 16; i++)
		if (devices[i].gen && strcasecmp(devices[i].alias, alias) == 0)
			return &devices[i];
	return NULL;
}

/* Playing time in ms: file length over the first frame's bitrate (an ID3v2 tag is skipped). */
static int mp3_length(const char *path, long *ms)
{
	static const int mpeg1[16] = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
	static const int mpeg2[16] = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
	unsigned char h[10];
	FILE *f = fopen(path, "rb");
	if (!f)
		return MCIERR_FILE_NOT_FOUND;
	long pos = 0;
	if (fread(h, 1, 10, f) == 10 && memcmp(h, "ID3", 3) == 0)
		pos = 10 + ((h[6] & 127) << 21 | (h[7] & 127) << 14 | (h[8] & 127) << 7 | (h[9] & 127));
	fseek(f, 0, SEEK_END);
	long size = ftell(f);
	int kbps = 0;
	for (fseek(f, pos, SEEK_SET); fread(h, 1, 3, f) == 3; fseek(f, ++pos, SEEK_SET)) {
		if (h[0] == 0xFF && (h[1] & 0xE0) == 0xE0) {
			kbps = ((h[1] >> 3 & 3) == 3 ? mpeg1 : mpeg2)[h[2] >> 4];
			break;
		}
	}
	fclose(f);
	*ms = kbps ? (size - pos) * 8 / kbps : 0;
	return 0;
}

static void put32(unsigned char *p, unsigned int v)
{
	p[0] = v, p[1] = v >> 8, p[2] = v >> 16, p[3] = v >> 24;
}

static int save_wav(const char *path, double seconds)
{
	unsigned int samples = seconds * RATE;
	unsigned char h[44] = "RIFF....WAVEfmt \x10\0\0\0\x01\0\x01\0........\x01\0\x08\0data";
	put32(h + 4, 36 + samples);
	put32(h + 24, RATE);
	put32(h + 28, RATE);
	put32(h + 40, samples);
	FILE *f = fopen(path, "wb");
	if (!f)
		return MCIERR_FILE_NOT_SAVED;
	fwrite(h, 1, 44, f);
	for (unsigned int i = 0; i < samples; i++)
		fputc(0x80, f);     /* silence in 8-bit PCM */
	return fclose(f) ? MCIERR_FILE_NOT_SAVED : 0;
}

static int run(char **w, int n)
{
	if (n < 2)
		return MCIERR_UNRECOGNIZED_COMMAND;
	if (strcasecmp(w[0], "open") == 0) {
		const char *alias = w[1];
		int mpeg = 0;
		for (int i = 2; i + 1 < n; i++) {
			if (strcasecmp(w[i], "alias") == 0)
				alias = w[i + 1];
			if (strcasecmp(w[i], "type") == 0)
				mpeg = strcasecmp(w[i + 1], "mpegvideo") == 0;
		}
		if (find(alias))
			return MCIERR_DUPLICATE_ALIAS;
		long ms = 0;
		int err = mpeg ? mp3_length(w[1], &ms) : 0;
		if (err)
			return err;
		struct device *d = devices;
		while (d < devices + 16 && d->gen)
			d++;
		if (d == devices + 16)
			return MCIERR_OUT_OF_MEMORY;
		memset(d, 0, sizeof *d);
		d->gen = ++next_gen;
		snprintf(d->alias, sizeof d->alias, "%s", alias);
		d->play_ms = ms;
		return 0;
	}
	struct device *d = find(w[1]);
	if (!d)
		return MCIERR_INVALID_DEVICE_NAME;
	if (strcasecmp(w[0], "play") == 0) {
		if (n < 3 || strcasecmp(w[2], "wait") != 0)
			return 0;
		int gen = d->gen;
		double end = now() + d->play_ms / 1000.0;
		struct timespec ts = { (time_t)end, (long)((end - (time_t)end) * 1e9) };
		d->stop = 0;
		while (d->gen == gen && !d->stop && pthread_cond_timedwait(&changed, &lock, &ts) != ETIMEDOUT)
			;
		return 0;
	}
	if (strcasecmp(w[0], "record") == 0) {
		d->recording = 1;
		d->record_start = now();
		return 0;
	}
	if (strcasecmp(w[0], "stop") == 0) {
		if (d->recording)
			d->recorded += now() - d->record_start;
		d->recording = 0;
		d->stop = 1;
		pthread_cond_broadcast(&changed);
		return 0;
	}
	if (strcasecmp(w[0], "save") == 0)
		return n < 3 ? MCIERR_FILE_NOT_SAVED : save_wav(w[2], d->recorded);
	if (strcasecmp(w[0], "close") == 0) {
		d->gen = 0;
		pthread_cond_broadcast(&changed);
		return 0;
	}
	return MCIERR_UNRECOGNIZED_COMMAND;
}

int mciSendStringA(const char *cmd, char *ret, unsigned int len, void *hwnd)
{
	char buf[strlen(cmd) + 1];
	char *words[16];
	int n = split(cmd, buf, words, 16);
	if (ret && len)
		ret[0] = 0;
	pthread_mutex_lock(&lock);
	int err = run(words, n);
	pthread_mutex_unlock(&lock);
	return err;
}
