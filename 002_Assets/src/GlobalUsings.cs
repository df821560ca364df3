// Global aliases for names the files use for a class declared under another name (twins). Each line is
// moved into the file that declares its target (so it is in the build exactly when the target is); lines
// whose target is a stand-in in stubs/ stay here.
