Stand-in for the Firefox certificate removal script (UPDATED-FF-remove-cert.cmd), which cannot be had here.
