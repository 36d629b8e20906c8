; AS Value Pack for Infra support file, copied to the user directory at start-up.
(princ)
