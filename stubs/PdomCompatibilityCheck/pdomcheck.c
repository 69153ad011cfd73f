/*
 * Stand-in for pdomcheck\PdomCompatibilityCheck.dll, the native check whether a presentation's XML
 * holds elements the portable format does not know. It keeps the exported C call the program makes
 * (PitchPortableExportCompatibilityChecker.HasUnknownElements) and its result codes; what it counts
 * as unknown is this stand-in's own: an <asset> whose kind is not image, video, pdf or external
 * (the kinds PdomServiceProvider knows).
 * Returns 1 (unknown elements), 0 (none), -3 (the file cannot be read), -2 (no XML element in it).
 * Build: gcc -shared -fPIC -o libPdomCompatibilityCheck.so pdomcheck.c
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static const char *known_kinds[] = { "image", "video", "pdf", "external" };

static int is_known_kind(const char *value, size_t length)
{
    for (size_t i = 0; i < sizeof known_kinds / sizeof *known_kinds; i++)
    {
        if (strlen(known_kinds[i]) == length && strncasecmp(known_kinds[i], value, length) == 0)
        {
            return 1;
        }
    }
    return 0;
}

/* 1 when the <asset ...> tag starting at tag has a kind attribute of an unknown kind. */
static int has_unknown_kind(const char *tag)
{
    const char *end = strchr(tag, '>');
    for (const char *p = tag; end != NULL && (p = strstr(p, "kind=")) != NULL && p < end; p += 5)
    {
        if (p[-1] != ' ' && p[-1] != '\t' && p[-1] != '\n' && p[-1] != '\r')
        {
            continue;
        }
        char quote = p[5];
        const char *value = p + 6;
        const char *close = (quote == '"' || quote == '\'') ? strchr(value, quote) : NULL;
        return close != NULL && !is_known_kind(value, (size_t)(close - value));
    }
    return 0;
}

int HasUnknownElements(const char *path)
{
    FILE *file = path != NULL ? fopen(path, "rb") : NULL;
    if (file == NULL)
    {
        return -3;
    }

    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    fseek(file, 0, SEEK_SET);
    char *xml = size >= 0 ? malloc((size_t)size + 1) : NULL;
    size_t read = xml != NULL ? fread(xml, 1, (size_t)size, file) : 0;
    fclose(file);
    if (xml == NULL)
    {
        return -3;
    }
    xml[read] = '\0';

    int result = strchr(xml, '<') == NULL ? -2 : 0;
    for (const char *p = xml; result == 0 && (p = strstr(p, "<asset")) != NULL; p += 6)
    {
        char next = p[6];
        if (next == ' ' || next == '\t' || next == '\n' || next == '\r')
        {
            result = has_unknown_kind(p);
        }
    }
    free(xml);
    return result;
}
