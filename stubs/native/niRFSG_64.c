/*
 * Stand-in for the RFSG driver's native niRFSG_GetOpenSessionsInformation (niRFSG_64.dll), built
 * as libniRFSG_64.so. It answers, as a JSON array, the sessions that the driver stand-in records
 * as open on a resource, in the file NIRFSG_OPEN_SESSIONS_FILE (or /tmp/niRFSG_open_sessions), by live processes:
 * one line per session, "process id, token, resource, client name" separated by tabs.
 * Called with a buffer too small (or none), it only reports the size needed, with the ending NUL.
 */
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int32_t niRFSG_GetOpenSessionsInformation(const char *resourceName, char *json, uint64_t bufferSize, uint64_t *bufferSizeNeeded)
{
    const char *path = getenv("NIRFSG_OPEN_SESSIONS_FILE");
    FILE *file = fopen(path ? path : "/tmp/niRFSG_open_sessions", "r");
    char line[1024], answer[65536] = "[";
    size_t used = 1;

    while (file && fgets(line, sizeof line, file)) {
        char *processId = strtok(line, "\t"), *token = strtok(NULL, "\t");
        char *resource = strtok(NULL, "\t"), *clientName = strtok(NULL, "\r\n");
        if (!token || !resource || strcmp(resource, resourceName) != 0 || kill(atoi(processId), 0) != 0) {
            continue;
        }
        used += snprintf(answer + used, sizeof answer - used, "%s{\"processId\":%s,\"clientName\":\"%s\"}",
                         used > 1 ? "," : "", processId, clientName ? clientName : "");
        if (used >= sizeof answer - 1) {
            break;
        }
    }
    if (file) {
        fclose(file);
    }
    used += snprintf(answer + used, sizeof answer - used, "]");
    *bufferSizeNeeded = used + 1;
    if (json != NULL && bufferSize >= used + 1) {
        memcpy(json, answer, used + 1);
    }
    return 0;
}
