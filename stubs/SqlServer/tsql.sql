-- T-SQL built-ins and SQL Server behaviour for the SQL Server stand-in (stubs/SqlServer). Not part of the app's schema.
-- Applied by the stand-in at every start (idempotent). Everything lives in schema "tsql"; sessions use
-- search_path = public, tsql, pg_catalog, so the operators below hide pg_catalog's ones of the same signature
-- (case-insensitive text comparison like SQL Server's default collation).
SET search_path = pg_catalog, public;
CREATE SCHEMA IF NOT EXISTS tsql;

-- comparisons: case-insensitive, trailing blanks ignored (=, <>); LIKE case-insensitive
CREATE OR REPLACE FUNCTION tsql.ci_eq(text, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS
  $$ SELECT pg_catalog.texteq(pg_catalog.lower(pg_catalog.rtrim($1)), pg_catalog.lower(pg_catalog.rtrim($2))) $$;
CREATE OR REPLACE FUNCTION tsql.ci_ne(text, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS
  $$ SELECT pg_catalog.textne(pg_catalog.lower(pg_catalog.rtrim($1)), pg_catalog.lower(pg_catalog.rtrim($2))) $$;
CREATE OR REPLACE FUNCTION tsql.ci_like(text, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS
  $$ SELECT $1 OPERATOR(pg_catalog.~~*) $2 $$;
CREATE OR REPLACE FUNCTION tsql.ci_nlike(text, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS
  $$ SELECT $1 OPERATOR(pg_catalog.!~~*) $2 $$;
CREATE OR REPLACE FUNCTION tsql.ci_eq(bpchar, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT tsql.ci_eq($1::text, $2::text) $$;
CREATE OR REPLACE FUNCTION tsql.ci_ne(bpchar, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT tsql.ci_ne($1::text, $2::text) $$;
-- '+' on strings, bit compared with a number (IsActive = 1), varchar compared with a number, date + days
CREATE OR REPLACE FUNCTION tsql.concat2(text, text) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT $1 OPERATOR(pg_catalog.||) $2 $$;
CREATE OR REPLACE FUNCTION tsql.bi_eq(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 OPERATOR(pg_catalog.=) ($2 OPERATOR(pg_catalog.<>) 0) $$;
CREATE OR REPLACE FUNCTION tsql.bi_ne(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 OPERATOR(pg_catalog.<>) ($2 OPERATOR(pg_catalog.<>) 0) $$;
CREATE OR REPLACE FUNCTION tsql.bi_gt(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1::integer OPERATOR(pg_catalog.>) $2 $$;
CREATE OR REPLACE FUNCTION tsql.ib_eq(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $2 OPERATOR(pg_catalog.=) ($1 OPERATOR(pg_catalog.<>) 0) $$;
CREATE OR REPLACE FUNCTION tsql.ib_ne(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $2 OPERATOR(pg_catalog.<>) ($1 OPERATOR(pg_catalog.<>) 0) $$;
CREATE OR REPLACE FUNCTION tsql.ti_eq(text, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1::numeric OPERATOR(pg_catalog.=) $2::numeric $$;
CREATE OR REPLACE FUNCTION tsql.ti_ne(text, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1::numeric OPERATOR(pg_catalog.<>) $2::numeric $$;
CREATE OR REPLACE FUNCTION tsql.it_eq(integer, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1::numeric OPERATOR(pg_catalog.=) $2::numeric $$;
CREATE OR REPLACE FUNCTION tsql.it_ne(integer, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1::numeric OPERATOR(pg_catalog.<>) $2::numeric $$;
CREATE OR REPLACE FUNCTION tsql.ts_add(timestamp, integer) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$ SELECT $1 OPERATOR(pg_catalog.+) make_interval(days => $2) $$;
CREATE OR REPLACE FUNCTION tsql.ts_sub(timestamp, integer) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$ SELECT $1 OPERATOR(pg_catalog.-) make_interval(days => $2) $$;

CREATE OR REPLACE FUNCTION tsql.mkop(op text, l text, r text, fn text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_operator o WHERE o.oprnamespace = 'tsql'::regnamespace AND o.oprname OPERATOR(pg_catalog.=) op
                 AND o.oprleft = l::regtype AND o.oprright = r::regtype) THEN
    EXECUTE format('CREATE OPERATOR tsql.%s (LEFTARG = %s, RIGHTARG = %s, FUNCTION = %s)', op, l, r, fn);
  END IF;
END $$;
SELECT tsql.mkop('=', 'text', 'text', 'tsql.ci_eq'), tsql.mkop('<>', 'text', 'text', 'tsql.ci_ne'),
       tsql.mkop('~~', 'text', 'text', 'tsql.ci_like'), tsql.mkop('!~~', 'text', 'text', 'tsql.ci_nlike'),
       tsql.mkop('=', 'bpchar', 'bpchar', 'tsql.ci_eq'), tsql.mkop('<>', 'bpchar', 'bpchar', 'tsql.ci_ne'),
       tsql.mkop('+', 'text', 'text', 'tsql.concat2'),
       tsql.mkop('=', 'boolean', 'integer', 'tsql.bi_eq'), tsql.mkop('<>', 'boolean', 'integer', 'tsql.bi_ne'),
       tsql.mkop('>', 'boolean', 'integer', 'tsql.bi_gt'),
       tsql.mkop('=', 'integer', 'boolean', 'tsql.ib_eq'), tsql.mkop('<>', 'integer', 'boolean', 'tsql.ib_ne'),
       tsql.mkop('=', 'text', 'integer', 'tsql.ti_eq'), tsql.mkop('<>', 'text', 'integer', 'tsql.ti_ne'),
       tsql.mkop('=', 'integer', 'text', 'tsql.it_eq'), tsql.mkop('<>', 'integer', 'text', 'tsql.it_ne'),
       tsql.mkop('+', 'timestamp', 'integer', 'tsql.ts_add'), tsql.mkop('-', 'timestamp', 'integer', 'tsql.ts_sub');

-- built-in functions
CREATE OR REPLACE FUNCTION tsql.getdate() RETURNS timestamp LANGUAGE sql STABLE AS $$ SELECT localtimestamp $$;
CREATE OR REPLACE FUNCTION tsql.getutcdate() RETURNS timestamp LANGUAGE sql STABLE AS $$ SELECT now() AT TIME ZONE 'utc' $$;
CREATE OR REPLACE FUNCTION tsql.newid() RETURNS uuid LANGUAGE sql VOLATILE AS $$ SELECT gen_random_uuid() $$;
CREATE OR REPLACE FUNCTION tsql.len(text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT length(rtrim($1)) $$;
CREATE OR REPLACE FUNCTION tsql.charindex(text, text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT strpos(lower($2), lower($1)) $$;
CREATE OR REPLACE FUNCTION tsql.charindex(text, text, integer) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN strpos(lower(substr($2, greatest($3, 1))), lower($1)) OPERATOR(pg_catalog.=) 0 THEN 0
              ELSE strpos(lower(substr($2, greatest($3, 1))), lower($1)) + greatest($3, 1) - 1 END $$;
CREATE OR REPLACE FUNCTION tsql.year(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT extract(year FROM $1)::int $$;
CREATE OR REPLACE FUNCTION tsql.month(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT extract(month FROM $1)::int $$;
CREATE OR REPLACE FUNCTION tsql.day(timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT extract(day FROM $1)::int $$;
CREATE OR REPLACE FUNCTION tsql.isnumeric(text) RETURNS integer LANGUAGE sql IMMUTABLE AS
  $$ SELECT CASE WHEN $1 ~ '^\s*[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?\s*$' THEN 1 ELSE 0 END $$;
CREATE OR REPLACE FUNCTION tsql.replicate(text, integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT repeat($1, $2) $$;
CREATE OR REPLACE FUNCTION tsql.space(integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT repeat(' ', $1) $$;
CREATE OR REPLACE FUNCTION tsql.square(double precision) RETURNS double precision LANGUAGE sql IMMUTABLE AS $$ SELECT $1 * $1 $$;
CREATE OR REPLACE FUNCTION tsql.round(double precision, integer) RETURNS double precision LANGUAGE sql IMMUTABLE AS $$ SELECT round($1::numeric, $2)::float8 $$;
CREATE OR REPLACE FUNCTION tsql.eomonth(timestamp) RETURNS date LANGUAGE sql IMMUTABLE AS $$ SELECT (date_trunc('month', $1) + interval '1 month - 1 day')::date $$;
CREATE OR REPLACE FUNCTION tsql.datefromparts(integer, integer, integer) RETURNS date LANGUAGE sql IMMUTABLE AS $$ SELECT make_date($1, $2, $3) $$;
-- SCOPE_IDENTITY() / @@IDENTITY: the last value a serial/identity column took in this session (NULL if none)
CREATE OR REPLACE FUNCTION tsql.scope_identity() RETURNS numeric(38,0) LANGUAGE plpgsql VOLATILE AS $$
BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END $$;

-- date parts arrive normalized by the stand-in: year quarter month dayofyear day week weekday hour minute second millisecond
CREATE OR REPLACE FUNCTION tsql.datediff(part text, a timestamp, b timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
SELECT CASE part
  WHEN 'year' THEN (extract(year FROM b) - extract(year FROM a))::int
  WHEN 'quarter' THEN ((extract(year FROM b) - extract(year FROM a)) * 4 + extract(quarter FROM b) - extract(quarter FROM a))::int
  WHEN 'month' THEN ((extract(year FROM b) - extract(year FROM a)) * 12 + extract(month FROM b) - extract(month FROM a))::int
  WHEN 'week' THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
  WHEN 'hour' THEN (extract(epoch FROM date_trunc('hour', b) - date_trunc('hour', a)) / 3600)::int
  WHEN 'minute' THEN (extract(epoch FROM date_trunc('minute', b) - date_trunc('minute', a)) / 60)::int
  WHEN 'second' THEN extract(epoch FROM date_trunc('second', b) - date_trunc('second', a))::int
  WHEN 'millisecond' THEN (extract(epoch FROM b - a) * 1000)::int
  ELSE b::date - a::date END $$;
CREATE OR REPLACE FUNCTION tsql.dateadd(part text, n integer, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
SELECT CASE part
  WHEN 'year' THEN d + make_interval(years => n)
  WHEN 'quarter' THEN d + make_interval(months => 3 * n)
  WHEN 'month' THEN d + make_interval(months => n)
  WHEN 'week' THEN d + make_interval(weeks => n)
  WHEN 'hour' THEN d + make_interval(hours => n)
  WHEN 'minute' THEN d + make_interval(mins => n)
  WHEN 'second' THEN d + make_interval(secs => n)
  WHEN 'millisecond' THEN d + n * interval '1 millisecond'
  ELSE d + make_interval(days => n) END $$;
CREATE OR REPLACE FUNCTION tsql.dateadd(part text, n numeric, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS
  $$ SELECT tsql.dateadd(part, trunc(n)::int, d) $$;
CREATE OR REPLACE FUNCTION tsql.datepart(part text, d timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
SELECT CASE part
  WHEN 'weekday' THEN extract(dow FROM d)::int + 1
  WHEN 'dayofyear' THEN extract(doy FROM d)::int
  WHEN 'millisecond' THEN (extract(milliseconds FROM d)::int % 1000)
  ELSE floor(date_part(part, d))::int END $$;
CREATE OR REPLACE FUNCTION tsql.datename(part text, d timestamp) RETURNS text LANGUAGE sql IMMUTABLE AS $$
SELECT CASE part WHEN 'month' THEN to_char(d, 'FMMonth') WHEN 'weekday' THEN to_char(d, 'FMDay') ELSE tsql.datepart(part, d)::text END $$;

-- isnull(x, <integer>): also for a bit x (isnull(bitcol, 0) gives a bit)
CREATE OR REPLACE FUNCTION tsql.isnull(anycompatible, anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
CREATE OR REPLACE FUNCTION tsql.isnull(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2 <> 0) $$;

-- SQL Server converts 1/0 to bit on insert/update: let integer → boolean be an assignment cast (needs superuser)
DO $$ BEGIN
  UPDATE pg_catalog.pg_cast SET castcontext = 'a'
   WHERE castsource = 'integer'::regtype AND casttarget = 'boolean'::regtype AND castcontext = 'e';
EXCEPTION WHEN others THEN RAISE NOTICE 'integer->boolean assignment cast not enabled: %', SQLERRM; END $$;

-- every session of this database (also psql loading the schema, so views bind to the operators above): same settings
DO $$ BEGIN
  EXECUTE format('ALTER DATABASE %I SET search_path = public, tsql, pg_catalog', current_database());
  EXECUTE format('ALTER DATABASE %I SET DateStyle = %L', current_database(), 'ISO, DMY');
EXCEPTION WHEN others THEN RAISE NOTICE 'database defaults not set: %', SQLERRM; END $$;
RESET search_path;
