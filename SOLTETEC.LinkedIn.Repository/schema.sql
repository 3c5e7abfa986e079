-- The LinkedIn lead capture database, on PostgreSQL. Each procedure that a repository names is a
-- function whose IN parameters are the repository's input parameters without '@' and whose OUT
-- parameters are its output parameters.

CREATE TABLE landing_page (
    config_reference uuid PRIMARY KEY,
    client_reference text,
    target_reference text,
    capture_form_id integer,
    data jsonb NOT NULL,
    last_modified_on timestamp NOT NULL
);

CREATE TABLE connection (
    reference uuid PRIMARY KEY,
    data jsonb NOT NULL
);

CREATE TABLE linkedin_log (
    id serial PRIMARY KEY,
    url text,
    status_code integer,
    response_content text,
    logged_on timestamp NOT NULL DEFAULT now()
);

CREATE TABLE webhook_status (
    account_id text PRIMARY KEY,
    status integer NOT NULL
);

-- Another configuration with the same client reference, target reference and capture form id.
CREATE FUNCTION config_duplicate(page jsonb, reference uuid) RETURNS boolean AS $$
    SELECT EXISTS (SELECT 1 FROM landing_page
        WHERE config_reference IS DISTINCT FROM reference
        AND client_reference IS NOT DISTINCT FROM page->>'ClientReference'
        AND target_reference IS NOT DISTINCT FROM page->>'TargetReference'
        AND capture_form_id IS NOT DISTINCT FROM (page->'CaptureForm'->>'FormId')::integer);
$$ LANGUAGE sql;

-- ResponseStatus 1 when stored, 255 for a duplicate configuration.
CREATE FUNCTION config_post(LeadPageData text, OUT ResponseStatus smallint, OUT ConfigReference uuid) AS $$
DECLARE
    page jsonb := LeadPageData::jsonb;
BEGIN
    IF config_duplicate(page, NULL) THEN
        ResponseStatus := 255;
        RETURN;
    END IF;
    ConfigReference := gen_random_uuid();
    INSERT INTO landing_page VALUES (ConfigReference, page->>'ClientReference', page->>'TargetReference',
        (page->'CaptureForm'->>'FormId')::integer, page, now());
    ResponseStatus := 1;
END
$$ LANGUAGE plpgsql;

-- ResponseStatus 1 when stored, 255 for a duplicate configuration, 0 for an unknown reference.
CREATE FUNCTION config_patch(LeadPageData text, OUT ResponseStatus smallint) AS $$
DECLARE
    page jsonb := LeadPageData::jsonb;
    reference uuid := (page->>'ConfigReference')::uuid;
BEGIN
    IF config_duplicate(page, reference) THEN
        ResponseStatus := 255;
        RETURN;
    END IF;
    UPDATE landing_page SET client_reference = page->>'ClientReference', target_reference = page->>'TargetReference',
        capture_form_id = (page->'CaptureForm'->>'FormId')::integer, data = page, last_modified_on = now()
        WHERE config_reference = reference;
    ResponseStatus := CASE WHEN FOUND THEN 1 ELSE 0 END;
END
$$ LANGUAGE plpgsql;

CREATE FUNCTION config_json(page landing_page) RETURNS jsonb AS $$
    SELECT page.data || jsonb_build_object('ConfigReference', page.config_reference, 'LastModifiedOn', page.last_modified_on);
$$ LANGUAGE sql;

CREATE FUNCTION config_get(ConfigReference uuid, OUT Response text) AS $$
    SELECT config_json(landing_page)::text FROM landing_page WHERE config_reference = $1;
$$ LANGUAGE sql;

-- A JSON array of the client's configurations, of the target only when one is given; null when none.
CREATE FUNCTION config_list(ClientReference text, TargetReference text, OUT Response text) AS $$
    SELECT json_agg(config_json(landing_page) ORDER BY last_modified_on)::text FROM landing_page
        WHERE client_reference = $1 AND ($2 IS NULL OR target_reference = $2);
$$ LANGUAGE sql;

CREATE FUNCTION connection_post(ConnectionData text, OUT ConnectionReference uuid) AS $$
    INSERT INTO connection VALUES (gen_random_uuid(), $1::jsonb) RETURNING reference;
$$ LANGUAGE sql;

CREATE FUNCTION connection_get(ConnectionReference uuid, OUT Response text) AS $$
    SELECT (data || jsonb_build_object('Reference', reference))::text FROM connection WHERE reference = $1;
$$ LANGUAGE sql;

-- ResponseStatus 1 when the connection of that reference was replaced, 0 when there is none.
CREATE FUNCTION connection_patch(ConnectionData text, OUT ResponseStatus smallint) AS $$
    WITH updated AS (UPDATE connection SET data = $1::jsonb WHERE reference = ($1::jsonb->>'Reference')::uuid RETURNING 1)
    SELECT count(*)::smallint FROM updated;
$$ LANGUAGE sql;

CREATE FUNCTION linkedin_log(Url text, StatusCode integer, ResponseContent text DEFAULT NULL, OUT ID integer) AS $$
    INSERT INTO linkedin_log (url, status_code, response_content) VALUES ($1, $2, $3) RETURNING id;
$$ LANGUAGE sql;

CREATE FUNCTION webhook_status_get(AccountId text, OUT Status integer) AS $$
    SELECT status FROM webhook_status WHERE account_id = $1;
$$ LANGUAGE sql;

CREATE FUNCTION webhook_status_add_edit(AccountId text, Status integer, OUT ReturnValue integer) AS $$
    INSERT INTO webhook_status VALUES ($1, $2) ON CONFLICT (account_id) DO UPDATE SET status = EXCLUDED.status RETURNING 1;
$$ LANGUAGE sql;
