# Written from its callers (the module is not in the part): the values the Python plug-in sets before each
# script runs and reads back. Scripts import it to reach them.

# The document scripts work on.
doc = None
# The id of the context the script runs in, when the host gives one (0: none given).
id = 0
# The error handler a script may set; put back to the first one before each script.
errorhandler = None
# The command running the script, if any.
__executing_command = None
