/*
 * Stand-in for VirtualHub.exe, the hub server that the control panel starts, stops and watches.
 * It is a native program so that Process.GetProcessesByName("VirtualHub") finds it.
 *   -y            accepted (unknown when VHUB_NO_Y_OPTION is set, as for a hub without it)
 *   -p PORT       HTTP port on 127.0.0.1, default 4444
 *   -g FILE       appends the log lines to FILE
 *   -i / -u       records / removes the service yVirtualHub for the System.ServiceProcess
 *                 stand-in (its path and the other options as the command line), then exits 0
 * Any other option: "VirtualHub: unknown option X" on standard output, exit code 1.
 * Pages: /api/module/firmwareRelease.html gives VHUB_FIRMWARE_RELEASE (default 77294),
 * /logs.txt the log lines, / a short page.
 * Service records: VHUB_SERVICE_DIR, default vhub-services in TMPDIR (or /tmp).
 */
#include <arpa/inet.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

static char *logs;
static size_t logs_len;
static const char *logfile;

static void log_line(const char *what, const char *arg)
{
    char line[1200];
    time_t now = time(NULL);
    size_t n = strftime(line, sizeof line, "%Y-%m-%d %H:%M:%S ", localtime(&now));
    snprintf(line + n, sizeof line - n, "%s%s\n", what, arg);
    fputs(line, stdout);
    fflush(stdout);
    logs = realloc(logs, logs_len + strlen(line) + 1);
    strcpy(logs + logs_len, line);
    logs_len += strlen(line);
    FILE *f = logfile ? fopen(logfile, "a") : NULL;
    if (f) {
        fputs(line, f);
        fclose(f);
    }
}

static int service(int install, int argc, char **argv)
{
    const char *dir = getenv("VHUB_SERVICE_DIR"), *tmp = getenv("TMPDIR");
    char path[4096], self[4096] = "";
    if (dir)
        snprintf(path, sizeof path, "%s", dir);
    else
        snprintf(path, sizeof path, "%s/vhub-services", tmp && *tmp ? tmp : "/tmp");
    mkdir(path, 0755);
    strcat(path, "/yVirtualHub");
    if (!install)
        return remove(path) == 0 ? 0 : 1;
    FILE *f = fopen(path, "w");
    if (!f || readlink("/proc/self/exe", self, sizeof self - 1) < 0)
        return 1;
    fprintf(f, "%s\n", self);
    for (int i = 1; i < argc; i++)
        if (strcmp(argv[i], "-i") != 0)
            fprintf(f, "\"%s\" ", argv[i]);
    fprintf(f, "\n");
    return fclose(f) == 0 ? 0 : 1;
}

int main(int argc, char **argv)
{
    int port = 4444;
    for (int i = 1; i < argc; i++) {
        if (strcmp(argv[i], "-y") == 0 && !getenv("VHUB_NO_Y_OPTION"))
            continue;
        else if (strcmp(argv[i], "-p") == 0 && i + 1 < argc)
            port = atoi(argv[++i]);
        else if (strcmp(argv[i], "-g") == 0 && i + 1 < argc)
            logfile = argv[++i];
        else if (strcmp(argv[i], "-i") == 0 || strcmp(argv[i], "-u") == 0)
            return service(argv[i][1] == 'i', argc, argv);
        else {
            printf("VirtualHub: unknown option %s\n", argv[i]);
            // Lingers so that the reader of the output has the line before the exit is seen.
            fflush(stdout);
            usleep(300000);
            return 1;
        }
    }

    int server = socket(AF_INET, SOCK_STREAM, 0), one = 1;
    struct sockaddr_in addr = {.sin_family = AF_INET, .sin_port = htons(port)};
    addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    setsockopt(server, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    // A hub that was just killed may still hold the port for a moment.
    for (int tries = 0; bind(server, (struct sockaddr *)&addr, sizeof addr) != 0; tries++) {
        if (tries == 50) {
            fprintf(stderr, "VirtualHub: port %d is in use\n", port);
            return 2;
        }
        usleep(100000);
    }
    listen(server, 16);
    char portText[16];
    snprintf(portText, sizeof portText, "%d", port);
    log_line("VirtualHub started on port ", portText);

    const char *release = getenv("VHUB_FIRMWARE_RELEASE");
    for (;;) {
        int client = accept(server, NULL, NULL);
        char request[4096], target[1024] = "/";
        ssize_t n = recv(client, request, sizeof request - 1, 0);
        if (n <= 0) {
            close(client);
            continue;
        }
        request[n] = 0;
        sscanf(request, "%*s %1023s", target);
        log_line("GET ", target);
        const char *body = NULL;
        if (strcmp(target, "/api/module/firmwareRelease.html") == 0)
            body = release ? release : "77294";
        else if (strcmp(target, "/logs.txt") == 0)
            body = logs;
        else if (strcmp(target, "/") == 0)
            body = "<html><body><h1>VirtualHub</h1><p>Hub stand-in</p></body></html>";
        dprintf(client, "HTTP/1.0 %s\r\nContent-Length: %zu\r\nConnection: close\r\n\r\n%s",
                body ? "200 OK" : "404 Not Found", body ? strlen(body) : 0, body ? body : "");
        close(client);
    }
}
