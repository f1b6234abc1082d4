// Scripts shared by the worklist pages.
