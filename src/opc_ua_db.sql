CREATE TABLE bool_bit (symbol varchar(255), value bit);
CREATE TABLE UDINT_BIGINT (symbol varchar(255), value bigint);
CREATE TABLE LREAL_FLOAT53 (symbol varchar(255), value float(53));
CREATE TABLE Data (symbol varchar(255), value text);
