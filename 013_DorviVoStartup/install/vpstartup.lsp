; AS Value Pack for Infra start-up, loaded on the first idle after the start-up plug-in.
(princ "\nAS Value Pack for Infra started")
(princ)
