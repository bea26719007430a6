CREATE TABLE items (id INTEGER PRIMARY KEY, name TEXT, price REAL);
INSERT INTO items VALUES (1, 'apple', 1.5), (2, 'pear', 2.0), (3, 'plum', 3.25);
CREATE TABLE procs (name TEXT PRIMARY KEY, body TEXT);
INSERT INTO procs VALUES ('ItemsAbove', 'SELECT id, name FROM items WHERE price > @min ORDER BY id');
INSERT INTO procs VALUES ('CountAbove', 'SELECT COUNT(*) AS total FROM items WHERE price > @min');
