/*
 * Stand-in for texture.dll, built as libtexture.so. The real library is a texture viewer with its
 * own window and renderer, which is not rebuilt here: this one opens no window. It keeps the
 * background colour and the window bounds it is given and hands them back, and LoadTexture
 * writes one line with the caption and the number of bytes it received.
 */
#include <stdio.h>

static float red, green, blue;
static int left, top, width, height;

int LoadTexture(const unsigned char *Data, int Sz, const char *Caption)
{
    printf("texture stand-in: %s, %d bytes\n", Caption, Sz);
    fflush(stdout);
    return 0;
}

int ShotDown(void)
{
    return 0;
}

void SetBackground(float r, float g, float b)
{
    red = r;
    green = g;
    blue = b;
}

void GetBackground(float *r, float *g, float *b)
{
    *r = red;
    *g = green;
    *b = blue;
}

void SetSize(int l, int t, int w, int h)
{
    left = l;
    top = t;
    width = w;
    height = h;
}

void GetSize(int *l, int *t, int *w, int *h)
{
    *l = left;
    *t = top;
    *w = width;
    *h = height;
}
