-- A module new in version 1.1.0.
return { title = "welcome to the hall" }
