@ECHO OFF
PROMPT $P$G
PATH=\
ECHO FreeDOS, started from a BootStick stick.
