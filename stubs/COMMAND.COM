Placeholder (stand-in) for COMMAND.COM, FreeCOM, the FreeDOS shell, which this build can't get.
Put FreeDOS's own COMMAND.COM in its place (stubs/COMMAND.COM) for a stick that boots.
