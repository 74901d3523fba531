namespace MapiWrapper { }
