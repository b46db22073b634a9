/* Stand-in for the Proxifier proxy client (Proxifier.exe), which ProxifierConfig starts as
 * `Proxifier "<profile.ppx>" silent-load` and stops with Process.GetProcessesByName("Proxifier")
 * and Kill. It reads the profile, prints each proxy server it declares (type, address, port) and
 * then waits until it is killed; it routes no traffic. Build: gcc -o Proxifier proxifier.c */
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static volatile sig_atomic_t stop;

static void on_term(int sig) { (void)sig; stop = 1; }

/* Copies the trimmed text between <tag> and </tag> found in [from, to) into out. */
static void element(const char *from, const char *to, const char *tag, char *out, size_t size)
{
    char open[64], close[64];
    snprintf(open, sizeof open, "<%s>", tag);
    snprintf(close, sizeof close, "</%s>", tag);
    out[0] = '\0';
    const char *s = strstr(from, open);
    if (!s || s >= to) return;
    s += strlen(open);
    const char *e = strstr(s, close);
    if (!e || e > to) return;
    while (s < e && strchr(" \t\r\n", *s)) s++;
    while (e > s && strchr(" \t\r\n", e[-1])) e--;
    size_t n = (size_t)(e - s) < size - 1 ? (size_t)(e - s) : size - 1;
    memcpy(out, s, n);
    out[n] = '\0';
}

/* Copies the value of attribute name="..." (or '...') found in the tag [from, to) into out. */
static void attribute(const char *from, const char *to, const char *name, char *out, size_t size)
{
    size_t len = strlen(name);
    out[0] = '\0';
    for (const char *p = from; p + len < to; p++) {
        if (strncmp(p, name, len) != 0 || !strchr(" \t\r\n", p[-1])) continue;
        const char *q = p + len;
        while (q < to && strchr(" \t\r\n", *q)) q++;
        if (q >= to || *q != '=') continue;
        q++;
        while (q < to && strchr(" \t\r\n", *q)) q++;
        if (q >= to || (*q != '"' && *q != '\'')) continue;
        const char *e = memchr(q + 1, *q, (size_t)(to - q - 1));
        if (!e) return;
        size_t n = (size_t)(e - q - 1) < size - 1 ? (size_t)(e - q - 1) : size - 1;
        memcpy(out, q + 1, n);
        out[n] = '\0';
        return;
    }
}

int main(int argc, char **argv)
{
    setvbuf(stdout, NULL, _IOLBF, 0);
    if (argc < 2) {
        fprintf(stderr, "Proxifier: no profile given (usage: Proxifier <profile.ppx> [silent-load])\n");
        return 1;
    }
    FILE *f = fopen(argv[1], "rb");
    if (!f) {
        fprintf(stderr, "Proxifier: cannot read profile %s: ", argv[1]);
        perror(NULL);
        return 1;
    }
    size_t cap = 1 << 16, len = 0, n;
    char *xml = malloc(cap + 1);
    while (xml && (n = fread(xml + len, 1, cap - len, f)) > 0)
        if ((len += n) == cap) xml = realloc(xml, (cap *= 2) + 1);
    fclose(f);
    if (!xml) { fprintf(stderr, "Proxifier: out of memory\n"); return 1; }
    xml[len] = '\0';

    printf("Proxifier: profile %s loaded%s\n", argv[1], argc > 2 && strcmp(argv[2], "silent-load") == 0 ? " (silent-load)" : "");
    int count = 0;
    for (const char *p = xml; (p = strstr(p, "<Proxy")) != NULL; p += 6) {
        if (!strchr(" \t\r\n>", p[6])) continue; /* <ProxyList>, <ProxyRule>... */
        const char *tag_end = strchr(p, '>');
        if (!tag_end) break;
        const char *end = strstr(tag_end, "</Proxy>");
        if (!end) end = xml + len;
        char type[64], address[256], port[32];
        attribute(p, tag_end, "type", type, sizeof type);
        element(tag_end, end, "Address", address, sizeof address);
        element(tag_end, end, "Port", port, sizeof port);
        printf("Proxifier: proxy %s %s:%s\n", type[0] ? type : "?", address[0] ? address : "?", port[0] ? port : "?");
        count++;
    }
    if (count == 0) printf("Proxifier: the profile declares no proxy server\n");
    free(xml);

    struct sigaction sa;
    memset(&sa, 0, sizeof sa);
    sa.sa_handler = on_term;
    sigaction(SIGTERM, &sa, NULL);
    sigaction(SIGINT, &sa, NULL);
    while (!stop) pause();
    printf("Proxifier: terminated, exiting\n");
    return 0;
}
