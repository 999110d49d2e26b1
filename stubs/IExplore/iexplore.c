/*
 * Stand-in for the phone's web browser, IExplore.exe, which GenericReader starts with
 * Process.Start("IExplore.exe", url) for a LAUNCHURL link. It opens nothing: it prints the
 * address it was given on stdout, one line. Built with
 *     gcc -o IExplore.exe iexplore.c
 * into the program's folder. Mono's Process.Start runs a native program of that name found in
 * the current folder or through PATH.
 */
#include <stdio.h>

int main(int argc, char **argv)
{
    printf("IExplore:");
    for (int i = 1; i < argc; i++)
        printf(" %s", argv[i]);
    printf("\n");
    return 0;
}
