-- Stand-in store for the README's start: a CS store, products of items.dat.
INSERT INTO Setting VALUES ('StoreType', 'csClientServer'), ('Pos_Ibm_SaItemRecordLength', 'Rec56Byte'),
    ('Pos_Ibm_ItemFile', 'items.dat');
INSERT INTO ProductStore (Upc) VALUES ('0036000291452'), ('0012345678905');
INSERT INTO ProductStore VALUES ('0004133100316', 1, 1, 0, 0, NULL);
