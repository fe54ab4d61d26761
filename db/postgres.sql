-- Target database schema for the import (VersionConverter import <folder>).
-- Holds every schema, table, column and sequence the import writes or reads, typed by the
-- NpgsqlDbType the converters bind. Only the keys are constrained; nothing else the import does
-- not need is declared (no foreign keys, indexes, defaults or triggers).

CREATE SCHEMA active_directory;
CREATE SCHEMA atd;
CREATE SCHEMA audit;
CREATE SCHEMA common;
CREATE SCHEMA driver;
CREATE SCHEMA graphics;
CREATE SCHEMA operator;
CREATE SCHEMA protocol;
CREATE SCHEMA replication_branch;
CREATE SCHEMA replication_center;
CREATE SCHEMA reports;
CREATE SCHEMA script;
CREATE SCHEMA staff;
CREATE SCHEMA webpers;

-- active_directory

CREATE TABLE active_directory.ad_users (
    ad_user_id  integer PRIMARY KEY,
    personid    integer,
    uid         uuid,
    is_deleted  integer,
    fullname    varchar,
    is_blocked  integer,
    is_exported integer
);

CREATE TABLE active_directory.organizational_units (
    id             integer PRIMARY KEY,
    ou_uid         uuid,
    ou_name        varchar,
    accesslevel_id integer,
    dep_id         integer,
    is_deleted     integer
);

-- atd

CREATE TABLE atd.attendance (
    adatetime            timestamptz,
    id                   integer PRIMARY KEY,
    ctrlareid            integer,
    inserted_from_atdpro smallint,
    comments             varchar,
    personid             integer,
    cardid               integer,
    is_entrance          smallint
);

CREATE TABLE atd.mr (
    mr_id      integer PRIMARY KEY,
    mr_name    varchar,
    is_visible smallint
);

CREATE TABLE atd.person_list (
    person_list_id integer PRIMARY KEY
);

CREATE TABLE atd.rp_report_periods (
    rp_report_period_id integer PRIMARY KEY,
    dbegin              timestamptz,
    dend                timestamptz,
    report_period_name  varchar,
    report_status       integer,
    date_created        timestamptz,
    operno              integer
);

CREATE TABLE atd.rp_report_periods_orgdep (
    rp_report_period_id integer,
    orgdepid            integer
);

CREATE TABLE atd.rp_reports (
    rp_report_id      integer PRIMARY KEY,
    report_name       varchar,
    parent_id         integer,
    subsystem_id      integer,
    show_dep          smallint,
    show_person       smallint,
    show_ctrlarea     smallint,
    show_date_month   smallint,
    filename          varchar,
    show_date_period  smallint,
    show_date_day     smallint,
    show_sv_type      smallint,
    show_time         smallint,
    show_smena        smallint,
    rp_report_type_id integer
);

CREATE TABLE atd.user_actions (
    id   integer PRIMARY KEY,
    name varchar
);

CREATE TABLE atd.user_prot (
    gid            integer PRIMARY KEY,
    adatetime      timestamptz,
    user_action_id integer,
    param1         varchar,
    param2         varchar,
    param3         varchar,
    machine_ip     varchar,
    operno         integer
);

CREATE TABLE atd.ut_attendance (
    id                   integer PRIMARY KEY,
    ctrlareid            integer,
    adatetime            timestamptz,
    is_entrance          smallint,
    cardid               integer,
    personid             integer,
    comments             varchar,
    inserted_from_atdpro smallint
);

CREATE TABLE atd.ut_card (
    cardid       integer PRIMARY KEY,
    createdate   timestamptz,
    returndate   timestamptz,
    personid     integer,
    fullcardcode varchar
);

CREATE TABLE atd.ut_doctype (
    ut_doctypeid integer PRIMARY KEY,
    nvcname      varchar
);

CREATE TABLE atd.ut_documents (
    ut_documentid            integer PRIMARY KEY,
    personid                 integer,
    ut_doctypeid             integer,
    nvcdocnum                varchar,
    dtdocdate                timestamptz,
    itype                    smallint,
    ut_foundation_documentid integer
);

CREATE TABLE atd.ut_interval_types (
    ut_int_type_id   integer PRIMARY KEY,
    ut_int_type_name varchar
);

CREATE TABLE atd.ut_line_items (
    ut_line_item_id  integer PRIMARY KEY,
    ut_line_id       integer,
    nday             smallint,
    alt_ut_regime_id integer,
    ut_regime_id     integer,
    date_mark        timestamp,
    voffset          double precision
);

CREATE TABLE atd.ut_lines (
    ut_line_id    integer PRIMARY KEY,
    length        integer,
    gap           smallint,
    descr         varchar,
    line_name     varchar,
    is_def        smallint,
    is_def_for    varchar,
    separate_days smallint
);

CREATE TABLE atd.ut_lines_dep (
    ut_lines_dep_id integer PRIMARY KEY,
    depid           integer,
    ut_line_id      integer
);

CREATE TABLE atd.ut_regime_ints (
    ut_regime_int_id    integer PRIMARY KEY,
    ut_regime_id        integer,
    ut_interval_type_id integer,
    is_uptime           smallint,
    is_main_uptime      smallint,
    dbegin              varchar,
    dend                varchar,
    is_late             smallint,
    is_away             smallint,
    n_int               smallint
);

CREATE TABLE atd.ut_regimes (
    ut_regime_id      integer PRIMARY KEY,
    regime_name       varchar,
    length_when_away  varchar,
    length_away       varchar,
    delay_start       varchar,
    delay_end         varchar,
    period_begin_time timestamptz,
    period_end_time   timestamptz,
    abr               varchar,
    voffset           varchar,
    r                 integer,
    default_wdt_code  varchar,
    descr             varchar,
    regime_length     varchar,
    regime_start      varchar,
    regime_end        varchar,
    read_only         smallint,
    smena             varchar
);

CREATE TABLE atd.ut_shtat (
    ut_shtat_id         integer PRIMARY KEY,
    dbegin              timestamptz,
    dend                timestamptz,
    ut_line_id          integer,
    voffset             smallint,
    fact_date           timestamptz,
    fact_nday           smallint,
    post_id             integer,
    depid               integer,
    cardid              integer,
    personid            integer,
    mr_id               integer,
    param_ctrlarea_list varchar
);

CREATE TABLE atd.ut_shtat_doorzone (
    ut_shtat_id integer,
    doorzoneno  integer
);

CREATE TABLE atd.ut_shtat_transfer_manual (
    ut_shtat_transfer_manual_id integer PRIMARY KEY,
    personid                    integer,
    depid_old                   integer,
    postid_old                  integer,
    depid_new                   integer,
    postid_new                  integer,
    sessionid                   integer,
    sync_date                   timestamptz
);

CREATE TABLE atd.ut_sync_errors (
    ut_sync_errors_id  integer PRIMARY KEY,
    sessionid          integer,
    ip_address         varchar,
    sync_date          timestamptz,
    what_sync          varchar,
    sync_procedure     varchar,
    nvc_error_comments varchar
);

CREATE TABLE atd.ut_workday_types (
    wdt_code               varchar,
    ut_wdt_id              varchar,
    wdt_name               varchar,
    docum_name             varchar,
    wdt_abr                varchar,
    wdt_type               integer,
    wdt_required           smallint,
    pay_code               varchar,
    pay_account            varchar,
    color                  integer,
    time_to_add_def        varchar,
    ev_time_def            varchar,
    holiday_time_def       varchar,
    night_time_def         varchar,
    sv1_time_def           varchar,
    sv2_time_def           varchar,
    imust_exists_direction smallint
);

CREATE TABLE atd.ut_workdays (
    ut_workday_id integer PRIMARY KEY,
    ut_regime_id  integer,
    day1          timestamptz,
    wdt_code      varchar,
    descr         varchar,
    voffset       smallint,
    mr_id         integer,
    personid      integer,
    worked_time   varchar,
    smena         varchar
);

CREATE TABLE atd.ut_workdays_add (
    ut_wd_add_id             integer PRIMARY KEY,
    ut_regime_id             integer,
    day1                     timestamptz,
    gap_after                smallint,
    wdt_code                 varchar,
    descr                    varchar,
    time_to_add              varchar,
    sv1_time                 varchar,
    sv2_time                 varchar,
    ev_time                  varchar,
    holiday_time             varchar,
    night_time               varchar,
    mr_id                    integer,
    personid                 integer,
    imanual_time_edit        smallint,
    worked_time              varchar,
    smena                    varchar,
    ut_direction_documentid  integer,
    ut_foundation_documentid integer,
    is_manual                smallint,
    datetime_last_update     timestamptz,
    datetime_insert          timestamptz,
    oper_date                timestamptz,
    operno_last_update       integer,
    operno_insert            integer
);

CREATE SEQUENCE atd.s_ut_shtat_transfer_manual;
CREATE SEQUENCE atd.s_ut_sync_errors;
CREATE SEQUENCE atd.sq_person_list;
CREATE SEQUENCE atd.sq_rp_report_periods;
CREATE SEQUENCE atd.sq_rp_reports;
CREATE SEQUENCE atd.sq_user_actions;
CREATE SEQUENCE atd.sq_user_prot;
CREATE SEQUENCE atd.sq_ut_attendance;
CREATE SEQUENCE atd.sq_ut_doctype;
CREATE SEQUENCE atd.sq_ut_documents;
CREATE SEQUENCE atd.sq_ut_interval_types;
CREATE SEQUENCE atd.sq_ut_line_items;
CREATE SEQUENCE atd.sq_ut_lines;
CREATE SEQUENCE atd.sq_ut_lines_dep;
CREATE SEQUENCE atd.sq_ut_regime_ints;
CREATE SEQUENCE atd.sq_ut_regimes;
CREATE SEQUENCE atd.sq_ut_shtat;
CREATE SEQUENCE atd.sq_ut_workdays;
CREATE SEQUENCE atd.sq_ut_workdays_add;

-- audit

CREATE TABLE audit.acclname_history (
    accesslevel     numeric,
    accesslevelname varchar,
    ver_startdate   timestamptz,
    ver_enddate     timestamptz,
    rec_version     integer,
    operno          integer,
    opertype        smallint,
    operation_mode  smallint,
    oper_ip_address varchar,
    create_date     timestamptz
);

CREATE TABLE audit.alarm_reason_history (
    id              integer,
    text            varchar,
    ver_startdate   timestamptz,
    ver_enddate     timestamptz,
    rec_version     integer,
    operno          integer,
    opertype        smallint,
    operation_mode  smallint,
    oper_ip_address varchar,
    create_date     timestamptz
);

CREATE TABLE audit.car_pass_history (
    cp_id           integer,
    passid          integer,
    date_create     timestamptz,
    order_num       integer,
    status          integer,
    pass_num        varchar,
    date_give       timestamptz,
    date_return     timestamptz,
    startdate       timestamptz,
    enddate         timestamptz,
    cars_id_1       integer,
    cars_id_2       integer,
    cars_id_3       integer,
    ver_startdate   timestamptz,
    ver_enddate     timestamptz,
    rec_version     integer,
    operno          integer,
    opertype        smallint,
    operation_mode  smallint,
    oper_ip_address varchar,
    create_date     timestamptz
);

CREATE TABLE audit.card_history (
    cardid          integer,
    cardabbr        varchar,
    fullcardcode    varchar,
    carddomain      numeric,
    cardstatus      numeric,
    ver_startdate   timestamptz,
    ver_enddate     timestamptz,
    rec_version     integer,
    operno          integer,
    opertype        smallint,
    operation_mode  smallint,
    oper_ip_address varchar,
    create_date     timestamptz
);

CREATE TABLE audit.cars_history (
    cars_id         integer,
    regno           varchar,
    car_model       varchar,
    car_color_str   varchar,
    car_year        numeric,
    car_owner_str   varchar,
    car_photo       bytea,
    car_type_str    varchar,
    car_weight      varchar,
    car_volume      varchar,
    car_description varchar,
    ver_startdate   timestamptz,
    ver_enddate     timestamptz,
    rec_version     integer,
    operno          integer,
    opertype        smallint,
    operation_mode  smallint,
    oper_ip_address varchar,
    create_date     timestamptz,
    car_status      integer
);

CREATE TABLE audit.dictvals_history (
    dictvalid       integer,
    attributeid     integer,
    attributeval    varchar,
    dv_parentid     integer,
    workplacedep    varchar,
    workplaceorg    varchar,
    ver_startdate   timestamptz,
    ver_enddate     timestamptz,
    rec_version     integer,
    operno          integer,
    opertype        smallint,
    operation_mode  smallint,
    oper_ip_address varchar,
    create_date     timestamptz
);

CREATE TABLE audit.driver_devices_history (
    device_id             integer,
    driver_instance_id    integer,
    device_type_id        integer,
    name                  varchar,
    parent_device_id      integer,
    active                boolean,
    remote_driver_type_id integer,
    ver_startdate         timestamptz,
    ver_enddate           timestamptz,
    rec_version           integer,
    operno                integer,
    opertype              smallint,
    operation_mode        smallint,
    oper_ip_address       varchar,
    create_date           timestamptz
);

CREATE TABLE audit.driver_hosts_history (
    driver_host_id  integer,
    name            varchar,
    ver_startdate   timestamptz,
    ver_enddate     timestamptz,
    rec_version     integer,
    operno          integer,
    opertype        smallint,
    operation_mode  smallint,
    oper_ip_address varchar,
    create_date     timestamptz
);

CREATE TABLE audit.driver_instances_history (
    driver_instance_id integer,
    driver_host_id     integer,
    name               varchar,
    driver_type_id     integer,
    ver_startdate      timestamptz,
    ver_enddate        timestamptz,
    rec_version        integer,
    operno             integer,
    opertype           smallint,
    operation_mode     smallint,
    oper_ip_address    varchar,
    create_date        timestamptz
);

CREATE TABLE audit.filter (
    filter_id          integer PRIMARY KEY,
    itype              smallint,
    adv_filter         varchar,
    adv_filter_caption varchar,
    opername           varchar
);

CREATE TABLE audit.filter_fields (
    filter_field_id integer PRIMARY KEY,
    itype           smallint,
    field_name      varchar,
    field_caption   varchar,
    code_type       smallint
);

CREATE TABLE audit.filter_fragment_types (
    filter_fragment_type_id integer PRIMARY KEY,
    filter_fragment_caption varchar
);

CREATE TABLE audit.filter_fragments (
    filter_fragment_id       integer PRIMARY KEY,
    filter_id                integer,
    nn                       smallint,
    filter_fragment_type_id  integer,
    filter_field_id          integer,
    filter_operation_type_id integer,
    filter_value             varchar
);

CREATE TABLE audit.filter_operation_types (
    filter_operation_type_id integer PRIMARY KEY,
    fl_number                smallint,
    fl_date                  smallint,
    fl_char                  smallint,
    fl_blob                  smallint,
    fl_value                 smallint,
    operation_caption        varchar,
    operation_hint           varchar
);

CREATE TABLE audit.operators_history (
    operator_id         integer,
    operator_role_id    integer,
    name                varchar,
    person_id           integer,
    is_active           boolean,
    can_confirm_request boolean,
    ver_startdate       timestamptz,
    ver_enddate         timestamptz,
    rec_version         integer,
    operno              integer,
    opertype            smallint,
    operation_mode      smallint,
    oper_ip_address     varchar,
    create_date         timestamptz
);

CREATE TABLE audit.pass_history (
    passid          integer,
    accesslevel     integer,
    passkindid      integer,
    cardid          integer,
    personid        integer,
    pincode         varchar,
    passtype        integer,
    cardstatus      integer,
    startdate       timestamptz,
    enddate         timestamptz,
    visitgoalid     integer,
    print_count     integer,
    export_count    integer,
    confirmperson   integer,
    blockedid       integer,
    blockeddate     timestamptz,
    unblockeddate   timestamptz,
    returnreasonid  integer,
    returndate      timestamptz,
    ver_startdate   timestamptz,
    ver_enddate     timestamptz,
    rec_version     integer,
    operno          integer,
    opertype        smallint,
    operation_mode  smallint,
    oper_ip_address varchar,
    create_date     timestamptz
);

CREATE TABLE audit.person_history (
    personid            integer,
    name                varchar,
    firstname           varchar,
    secondname          varchar,
    tableno             varchar,
    personcatid         integer,
    postid              integer,
    depid               integer,
    doctypeid           integer,
    docno               varchar,
    docser              varchar,
    docissueorganid     integer,
    docissuedate        timestamptz,
    sitizenshipid       integer,
    birthdate           timestamptz,
    birthplace          varchar,
    sex                 smallint,
    address             varchar,
    phone               varchar,
    photo               bytea,
    constantaccess      smallint,
    addfld1             varchar,
    addfld2             varchar,
    addfld3             varchar,
    addfld4             varchar,
    addfld5             varchar,
    addfld6             varchar,
    addfld7             varchar,
    addfld8             varchar,
    addfld9             varchar,
    addfld10            varchar,
    addfld11            varchar,
    addfld12            varchar,
    addfld13            varchar,
    addfld14            varchar,
    addfld15            varchar,
    addfld16            varchar,
    addfld17            varchar,
    addfld18            varchar,
    addfld19            varchar,
    addfld20            varchar,
    is_photo_was_change smallint,
    comments            varchar,
    ver_startdate       timestamptz,
    ver_enddate         timestamptz,
    rec_version         integer,
    operno              integer,
    opertype            smallint,
    operation_mode      smallint,
    oper_ip_address     varchar,
    create_date         timestamptz
);

CREATE SEQUENCE audit.filter_fields_filter_field_id_seq;
CREATE SEQUENCE audit.filter_filter_id_seq;
CREATE SEQUENCE audit.filter_fragment_types_filter_fragment_type_id_seq;
CREATE SEQUENCE audit.filter_fragments_filter_fragment_id_seq;
CREATE SEQUENCE audit.filter_operation_types_filter_operation_type_id_seq;

-- common

CREATE TABLE common.bconsts (
    id             integer PRIMARY KEY,
    name           varchar,
    value          varchar,
    constant_group varchar
);

CREATE TABLE common.db_history (
    db_history_id  integer PRIMARY KEY,
    update_version varchar,
    update_date    timestamp
);

CREATE TABLE common.global_params (
    sid                 integer PRIMARY KEY,
    orgname             varchar,
    orgemblem           bytea,
    protmode            integer,
    protflags           integer,
    wtpregulartime      time,
    wtpbreaktime        time,
    wtpovertime1        time,
    wtpntstart          time,
    wtpntend            time,
    wtpworktimetype     integer,
    wtproundtype        integer,
    tmsynconstart       integer,
    tmsyncperiod        integer,
    tmsyncserver        integer,
    pradmmode           integer,
    pradmtime           timestamp,
    pradmperiod         integer,
    pradmday            integer,
    pradmleave          integer,
    pradmbackuppath     varchar,
    wtpadmmode          integer,
    wtpadmtime          timestamp,
    wtpadmperiod        integer,
    wtpadmday           integer,
    wtpadmleave         integer,
    wtpadmbackuppath    varchar,
    enablemsgrouting    integer,
    rconstpassfields    integer,
    rtemppassfields     integer,
    ronceonlypassfields integer,
    usedesktopreader    integer,
    usekomak            integer,
    restrictconstpass   integer,
    usesites            integer,
    protserver          integer,
    passdelmode         integer,
    passactivatetime    integer,
    edittemppass        integer,
    defpersonpriority   integer,
    photowidth          integer,
    snapshottype        integer,
    savedeptreepos      integer,
    msglifetime         integer,
    showobsoletemsgs    integer,
    gsmserver           integer,
    gsmport             integer,
    repl_enable         integer,
    serveroracle        varchar,
    card_input_type     integer,
    card_view_type      integer,
    orgaddress          varchar,
    pinlength           integer
);

CREATE SEQUENCE common.bconsts_id_seq;
CREATE SEQUENCE common.db_history_db_history_id_seq;

-- driver

CREATE TABLE driver.action_types (
    action_type_id         integer PRIMARY KEY,
    driver_type_id         integer,
    device_type_id         integer,
    code                   integer,
    name                   varchar,
    parameter_type         integer,
    parameter_name         varchar,
    parameter_max_value    integer,
    parameter_min_value    integer,
    is_script_action       boolean,
    image_index            integer,
    driver_host_execute    boolean,
    execute_in_main_thread boolean
);

CREATE TABLE driver.alarm_reasons (
    alarm_reason_id integer PRIMARY KEY,
    text            varchar
);

CREATE TABLE driver.device_group_contents (
    device_group_type_id integer,
    owner_device_id      integer,
    member_device_id     integer
);

CREATE TABLE driver.device_group_types (
    device_group_type_id integer PRIMARY KEY,
    driver_type_id       integer,
    code                 integer,
    name                 varchar,
    plural_name          varchar
);

CREATE TABLE driver.device_menu (
    device_menu_id  integer PRIMARY KEY,
    driver_type_id  integer,
    device_type_id  integer,
    action_code     integer,
    menu_order      integer,
    has_line_before boolean,
    caption         varchar,
    verify_type     integer,
    allowed_states  varchar,
    default_action  boolean
);

CREATE TABLE driver.device_persistent_states (
    device_id integer PRIMARY KEY,
    state     text
);

CREATE TABLE driver.devices (
    device_id             integer PRIMARY KEY,
    driver_instance_id    integer,
    device_type_id        integer,
    name                  varchar,
    visible               boolean,
    address               integer,
    parent_device_id      integer,
    active                boolean,
    specific_params       text,
    remote_driver_type_id integer
);

CREATE TABLE driver.hosts (
    driver_host_id integer PRIMARY KEY,
    name           varchar
);

CREATE TABLE driver.hw_ops_group_contents (
    ops_group_id integer,
    device_id    integer,
    can_disarm   boolean
);

CREATE TABLE driver.instances (
    driver_instance_id integer PRIMARY KEY,
    driver_type_id     integer,
    driver_host_id     integer,
    name               varchar
);

CREATE TABLE driver.message_profiles (
    message_profile_id integer PRIMARY KEY,
    message_kind       integer,
    is_system          boolean,
    name               varchar,
    priority           integer,
    font_color         integer,
    back_color         integer,
    sound_repeat       integer
);

CREATE TABLE driver.message_types (
    message_type_id    integer PRIMARY KEY,
    driver_type_id     integer,
    device_type_id     integer,
    code               integer,
    message_profile_id integer,
    text               varchar,
    new_state          integer,
    is_passage         boolean,
    pass_direction     boolean
);

CREATE TABLE driver.ops_groups (
    ops_group_id       integer PRIMARY KEY,
    is_sw_group        boolean,
    can_user_modify    boolean,
    name               varchar,
    driver_instance_id integer,
    address            integer
);

CREATE TABLE driver.redefined_message_types (
    redefined_message_type_id integer PRIMARY KEY,
    device_id                 integer,
    message_type_code         integer,
    message_profile_id        integer,
    text                      varchar,
    sound                     varchar
);

CREATE TABLE driver.sw_ops_group_contents (
    sw_ops_group_id integer,
    hw_ops_group_id integer
);

CREATE TABLE driver.types (
    driver_type_id                  integer PRIMARY KEY,
    name                            varchar,
    single_instance                 boolean,
    use_com_port                    boolean,
    always_use_one_com_port         boolean,
    ops_group_device_type_filter_id integer,
    can_modify_hw_ops_group         boolean,
    allow_few_hw_sw_ops_group       boolean,
    version                         varchar
);

CREATE SEQUENCE driver.action_types_action_type_id_seq;
CREATE SEQUENCE driver.alarm_reasons_alarm_reason_id_seq;
CREATE SEQUENCE driver.device_group_types_device_group_type_id_seq;
CREATE SEQUENCE driver.device_menu_device_menu_id_seq;
CREATE SEQUENCE driver.devices_device_id_seq;
CREATE SEQUENCE driver.hosts_driver_host_id_seq;
CREATE SEQUENCE driver.instances_driver_instance_id_seq;
CREATE SEQUENCE driver.message_profiles_message_profile_id_seq;
CREATE SEQUENCE driver.message_types_message_type_id_seq;
CREATE SEQUENCE driver.ops_groups_ops_group_id_seq;
CREATE SEQUENCE driver.redefined_message_types_redefined_message_type_id_seq;

-- graphics

CREATE TABLE graphics.map_content (
    map_content_id integer PRIMARY KEY,
    name           varchar,
    format         varchar,
    filename       varchar,
    content        bytea
);

CREATE TABLE graphics.map_devices (
    map_device_id        integer PRIMARY KEY,
    map_id               integer,
    device_id            integer,
    elementtype          integer,
    priority             integer,
    state                integer,
    viewtype             integer,
    rotation             integer,
    show_in_normal_state integer,
    left_coordinate      double precision,
    top_coordinate       double precision,
    zoom                 real,
    p1                   integer,
    p2                   integer,
    p3                   integer,
    p4                   integer,
    p5                   integer,
    p6                   integer,
    p7                   integer,
    p8                   integer
);

CREATE TABLE graphics.map_poly (
    map_poly_id integer PRIMARY KEY,
    map_id      integer,
    name        varchar,
    coordinates varchar,
    color       integer
);

CREATE TABLE graphics.map_preset (
    map_preset_id   integer PRIMARY KEY,
    map_id          integer,
    name            varchar,
    left_coordinate double precision,
    top_coordinate  double precision,
    zoom            double precision
);

CREATE TABLE graphics.maps (
    map_id         integer PRIMARY KEY,
    mapset_id      integer,
    map_content_id integer,
    name           varchar
);

CREATE TABLE graphics.mapsets (
    mapset_id integer PRIMARY KEY,
    name      varchar
);

CREATE SEQUENCE graphics.map_content_map_content_id_seq;
CREATE SEQUENCE graphics.map_devices_map_device_id_seq;
CREATE SEQUENCE graphics.map_poly_map_poly_id_seq;
CREATE SEQUENCE graphics.map_preset_map_preset_id_seq;
CREATE SEQUENCE graphics.maps_map_id_seq;
CREATE SEQUENCE graphics.mapsets_mapset_id_seq;

-- operator

CREATE TABLE operator.device_permissions (
    device_id        integer,
    operator_role_id integer,
    action_code      integer
);

CREATE TABLE operator.oper_settings (
    operno        integer,
    setting_name  varchar,
    setting_value varchar
);

CREATE TABLE operator.operators (
    operator_id         integer PRIMARY KEY,
    operator_role_id    integer,
    name                varchar,
    password            varchar,
    person_id           integer,
    is_active           boolean,
    can_confirm_request boolean,
    is_ldap_user        boolean
);

CREATE TABLE operator.privilege_groups (
    privilege_group_id integer PRIMARY KEY,
    name               varchar
);

CREATE TABLE operator.privileges (
    privilege_id       integer PRIMARY KEY,
    privilege_group_id integer,
    name               varchar,
    priority           integer
);

CREATE TABLE operator.role_privileges (
    operator_role_id integer PRIMARY KEY,
    priority         integer,
    has_web_login    boolean,
    has_local_login  boolean,
    has_atdpro_login boolean,
    has_bpers_login  boolean,
    has_iks_login    boolean,
    has_replb2_login boolean,
    has_inform_login boolean
);

CREATE TABLE operator.roles (
    operator_role_id                    integer PRIMARY KEY,
    name                                varchar,
    map_auto_switch                     boolean,
    map_switch_prior                    integer,
    min_trouble_prior                   integer,
    msg_view_flags                      integer,
    ext_msg_view_flags                  integer,
    ext_msg_close_time                  integer,
    tool_panels                         integer,
    lbox_mode                           integer,
    mapset_id                           integer,
    bp_can_block                        boolean,
    dv_perscat                          boolean,
    dv_doctype                          boolean,
    dv_sitizenship                      boolean,
    dv_passkind                         boolean,
    dv_org                              boolean,
    dv_post                             boolean,
    dv_returnreason                     boolean,
    dv_docissueorgan                    boolean,
    dv_visitgoal                        boolean,
    dv_blockedreason                    boolean,
    bp_const                            integer,
    bp_temp                             integer,
    bp_once                             integer,
    bp_const_addfields                  integer,
    bp_temp_addfields                   integer,
    bp_once_addfields                   integer,
    global_search                       integer,
    bp_filter_orgdep                    integer,
    bp_snapshot_type                    integer,
    dv_values                           boolean,
    dv_passform                         boolean,
    bp_usesimple                        boolean,
    bp_usecomplex                       boolean,
    bp_readeraction                     integer,
    bp_scoc_search                      boolean,
    bp_accl_templ_cc                    boolean,
    is_default                          integer,
    use_confirmed_comments              boolean,
    bp_can_show_personal_data_in_search boolean
);

CREATE SEQUENCE operator.operators_operator_id_seq;
CREATE SEQUENCE operator.roles_operator_role_id_seq;

-- protocol

CREATE TABLE protocol.attached_cameras (
    attached_camera_id numeric PRIMARY KEY,
    camid1             numeric,
    camid2             numeric,
    camid3             numeric,
    camid4             numeric,
    camid5             numeric,
    camid6             numeric,
    camid7             numeric,
    camid8             numeric,
    message_id         numeric,
    session_id         numeric,
    server_session_id  numeric
);

CREATE TABLE protocol.attached_coordinates (
    message_id          integer,
    session_id          integer,
    server_session_id   integer,
    latitude            double precision,
    longitude           double precision,
    altitude            double precision,
    horizontal_accuracy double precision,
    vertical_accuracy   double precision,
    speed               double precision,
    course              double precision
);

CREATE TABLE protocol.attached_images (
    message_id        integer,
    session_id        integer,
    server_session_id integer,
    image             bytea
);

CREATE TABLE protocol.device_info (
    device_info_id numeric PRIMARY KEY,
    name           varchar,
    device_type_id numeric,
    server         varchar
);

CREATE TABLE protocol.host_info (
    host_info_id numeric PRIMARY KEY,
    hostname     varchar
);

CREATE TABLE protocol.message_confirmations (
    message_confirmation_id numeric PRIMARY KEY,
    user_id                 numeric,
    confirm_time            timestamptz,
    message_id              numeric,
    session_id              numeric,
    server_session_id       numeric,
    comment_text            varchar,
    alarm_reason_id         numeric
);

CREATE TABLE protocol.messages (
    gid                numeric PRIMARY KEY,
    id                 numeric,
    session_id         numeric,
    server_session_id  numeric,
    driver_instance_id numeric,
    device_type_id     numeric,
    message_type_id    numeric,
    message_code_id    numeric,
    card_id            numeric,
    person_id          numeric,
    source_device_id   numeric,
    date_time          timestamptz,
    comments           varchar,
    videofile          varchar,
    camera_id          numeric,
    server_id          varchar,
    priority           numeric,
    foreground_color   numeric,
    background_color   numeric,
    pass_type          numeric,
    full_text          varchar,
    pass_id            numeric,
    pass_number        varchar,
    message_text       varchar,
    person_present     numeric
);

CREATE TABLE protocol.sessions (
    session_id        numeric,
    server_session_id numeric PRIMARY KEY,
    client_type       numeric,
    user_id           numeric,
    host_info_id      numeric,
    start_time        timestamptz,
    end_time          timestamptz,
    close_fault       numeric
);

CREATE SEQUENCE protocol.attached_cameras_attached_camera_id_seq;
CREATE SEQUENCE protocol.host_info_host_info_id_seq;
CREATE SEQUENCE protocol.message_confirmations_message_confirmation_id_seq;
CREATE SEQUENCE protocol.messages_gid_seq;
CREATE SEQUENCE protocol.sq_server_session;

-- replication_branch

CREATE TABLE replication_branch.branch_changes (
    branch_change_id  integer PRIMARY KEY,
    state             integer,
    change_target     integer,
    change_type       integer,
    branch_entity_id  integer,
    entity_uid        uuid,
    create_time       timestamptz,
    state_change_time timestamptz,
    apply_result      text
);

CREATE TABLE replication_branch.branches (
    branch_id      integer PRIMARY KEY,
    name           varchar,
    is_pass_target boolean
);

CREATE TABLE replication_branch.center_changes (
    center_change_id   bigint PRIMARY KEY,
    state              integer,
    change_target      integer,
    change_type        integer,
    source_branch_uid  uuid,
    source_branch_time timestamptz,
    center_time        timestamptz,
    state_change_time  timestamptz,
    entity_uid         uuid,
    apply_result       text
);

CREATE TABLE replication_branch.default_conflict_resolve_rules (
    change_target      integer,
    conflict_direction integer,
    conflict_type      integer,
    resolve_rule       integer
);

CREATE TABLE replication_branch.global_access_levels (
    global_access_level_id        integer PRIMARY KEY,
    name                          varchar,
    linked_branch_access_level_id integer
);

CREATE TABLE replication_branch.history (
    id                 integer PRIMARY KEY,
    change_type        integer,
    entity_type        integer,
    direction          integer,
    entity_uid         uuid,
    entity_description text,
    change_source_uid  uuid,
    change_source_name varchar,
    change_time        timestamptz,
    comment            text
);

CREATE TABLE replication_branch.info_branches (
    branch_id  integer PRIMARY KEY,
    branch_uid uuid,
    owner_uid  uuid,
    version    integer
);

CREATE TABLE replication_branch.info_cards (
    card_id   integer PRIMARY KEY,
    card_uid  uuid,
    owner_uid uuid,
    version   integer
);

CREATE TABLE replication_branch.info_dictionary_values (
    dictionary_value_id  integer PRIMARY KEY,
    dictionary_value_uid uuid,
    version              integer
);

CREATE TABLE replication_branch.info_global_access_levels (
    global_access_level_id  integer PRIMARY KEY,
    global_access_level_uid uuid,
    version                 integer
);

CREATE TABLE replication_branch.info_organization_nodes (
    organization_node_id  integer PRIMARY KEY,
    organization_node_uid uuid,
    owner_uid             uuid,
    version               integer
);

CREATE TABLE replication_branch.info_passes (
    pass_id            integer PRIMARY KEY,
    pass_uid           uuid,
    owner_uid          uuid,
    version            integer,
    version_properties integer
);

CREATE TABLE replication_branch.info_persons (
    person_id     integer PRIMARY KEY,
    person_uid    uuid,
    owner_uid     uuid,
    version       integer,
    version_photo integer,
    version_bio   integer
);

CREATE TABLE replication_branch.organization_node_global_access_levels (
    organization_node_id   integer,
    global_access_level_id integer
);

CREATE TABLE replication_branch.organization_node_targets (
    organization_node_id integer,
    target_branch_id     integer
);

CREATE TABLE replication_branch.parameters (
    parameter_id integer PRIMARY KEY,
    value_string varchar,
    value_int    integer,
    value_long   bigint
);

CREATE TABLE replication_branch.pass_global_access_levels (
    pass_id                integer,
    global_access_level_id integer,
    set_by_user            boolean
);

CREATE TABLE replication_branch.pass_targets (
    pass_id          integer,
    target_branch_id integer
);

CREATE SEQUENCE replication_branch.branch_changes_branch_change_id_seq;
CREATE SEQUENCE replication_branch.branches_branch_id_seq;
CREATE SEQUENCE replication_branch.global_access_levels_global_access_level_id_seq;
CREATE SEQUENCE replication_branch.history_id_seq;

-- replication_center

CREATE TABLE replication_center.added_replication_infos (
    entity_type      integer,
    branch_uid       uuid,
    branch_entity_id integer,
    entity_uid       uuid
);

CREATE TABLE replication_center.branches (
    branch_uid         uuid PRIMARY KEY,
    owner_uid          uuid,
    name               varchar,
    version            integer,
    is_deleted         boolean,
    last_change_source uuid,
    last_change_time   timestamptz
);

CREATE TABLE replication_center.cards (
    card_uid             uuid PRIMARY KEY,
    owner_uid            uuid,
    code                 bigint,
    create_date          timestamptz,
    return_date          timestamptz,
    domain               integer,
    abbreviation         varchar,
    status               integer,
    serial_number        varchar,
    identifier_type_id   integer,
    was_issued           boolean,
    use_programmed_code  boolean,
    mifare_status        integer,
    mifare_serial_number varchar,
    version              integer,
    is_deleted           boolean,
    last_change_source   uuid,
    last_change_time     timestamptz
);

CREATE TABLE replication_center.change_targets (
    center_change_id  bigint,
    target_branch_uid uuid,
    status            integer,
    apply_time        timestamptz,
    apply_result      text
);

CREATE TABLE replication_center.changes (
    center_change_id   bigint PRIMARY KEY,
    branch_change_id   integer,
    branch_uid         uuid,
    center_create_time timestamptz,
    branch_create_time timestamptz,
    entity_type        integer,
    change_type        integer,
    entity_uid         uuid,
    apply_result       text
);

CREATE TABLE replication_center.dictionary_values (
    dictionary_value_uid uuid PRIMARY KEY,
    dictionary_id        integer,
    value                varchar,
    version              integer,
    is_deleted           boolean,
    last_change_source   uuid,
    last_change_time     timestamptz
);

CREATE TABLE replication_center.global_access_levels (
    global_access_level_uid uuid PRIMARY KEY,
    name                    varchar,
    version                 integer,
    is_deleted              boolean,
    last_change_source      uuid,
    last_change_time        timestamptz
);

CREATE TABLE replication_center.history (
    id                 bigint PRIMARY KEY,
    change_type        integer,
    entity_type        integer,
    entity_uid         uuid,
    entity_description text,
    change_source_uid  uuid,
    change_source_name varchar,
    change_time        timestamptz,
    comment            text
);

CREATE TABLE replication_center.organization_nodes (
    organization_node_uid uuid PRIMARY KEY,
    parent_node_uid       uuid,
    owner_uid             uuid,
    name                  varchar,
    kind                  integer,
    version               integer,
    is_deleted            boolean,
    last_change_source    uuid,
    last_change_time      timestamptz
);

CREATE TABLE replication_center.pass_targets (
    pass_uid          uuid,
    target_branch_uid uuid
);

CREATE TABLE replication_center.passes (
    pass_uid                      uuid PRIMARY KEY,
    owner_uid                     uuid,
    person_uid                    uuid,
    type                          integer,
    kind_uid                      uuid,
    card_uid                      uuid,
    status                        integer,
    global_access_level_uid       uuid,
    create_date                   timestamptz,
    alter_date                    timestamptz,
    start_date                    timestamptz,
    end_date                      timestamptz,
    return_date                   timestamptz,
    visit_goal_uid                uuid,
    return_reason_uid             uuid,
    block_reason_uid              uuid,
    form_id_uid                   uuid,
    block_date                    timestamptz,
    unblock_date                  timestamptz,
    no_anti_passback              boolean,
    comments                      varchar,
    version                       integer,
    is_deleted                    boolean,
    last_change_source            uuid,
    last_change_time              timestamptz,
    version_properties            integer,
    last_change_properties_source uuid,
    last_change_properties_time   timestamptz
);

CREATE TABLE replication_center.person_bio (
    person_uid         uuid PRIMARY KEY,
    version            integer,
    last_change_source uuid,
    last_change_time   timestamptz
);

CREATE TABLE replication_center.person_bio_entries (
    person_uid uuid,
    index_id   integer,
    is_duress  boolean,
    comment    varchar,
    template   bytea
);

CREATE TABLE replication_center.person_photos (
    person_uid         uuid PRIMARY KEY,
    photo              bytea,
    version            integer,
    last_change_source uuid,
    last_change_time   timestamptz
);

CREATE TABLE replication_center.persons (
    person_uid                 uuid PRIMARY KEY,
    owner_uid                  uuid,
    category_uid               uuid,
    name                       varchar,
    first_name                 varchar,
    second_name                varchar,
    table_no                   varchar,
    document_type_uid          uuid,
    document_series            varchar,
    document_number            varchar,
    document_issue_date        date,
    document_issue_organ_uid   uuid,
    birth_date                 date,
    birth_place                varchar,
    address                    varchar,
    citizenship_uid            uuid,
    priority                   integer,
    organization_node_uid      uuid,
    create_date                timestamptz,
    phone                      varchar,
    additional_phone           varchar,
    email                      varchar,
    post_uid                   uuid,
    corp_code                  varchar,
    sex                        smallint,
    blocked_count              integer,
    additional_field_1         varchar,
    additional_field_2         varchar,
    additional_field_3         varchar,
    additional_field_4         varchar,
    additional_field_5         varchar,
    additional_field_6         varchar,
    additional_field_7         varchar,
    additional_field_8         varchar,
    additional_field_9         varchar,
    additional_field_10        varchar,
    additional_field_11        varchar,
    additional_field_12        varchar,
    additional_field_13        varchar,
    additional_field_14        varchar,
    additional_field_15        varchar,
    additional_field_16        varchar,
    additional_field_17        varchar,
    additional_field_18        varchar,
    additional_field_19        varchar,
    additional_field_20        varchar,
    comments                   varchar,
    version                    integer,
    is_deleted                 boolean,
    last_change_source         uuid,
    last_change_time           timestamptz,
    person_agreement_date      timestamp,
    is_person_agreement_exists integer
);

CREATE SEQUENCE replication_center.changes_center_change_id_seq;
CREATE SEQUENCE replication_center.history_id_seq;

-- reports

CREATE TABLE reports.mail_accepts (
    ma_id  integer PRIMARY KEY,
    mailto varchar
);

CREATE TABLE reports.mail_agg_mlists_accepts (
    ml_id integer,
    ma_id integer
);

CREATE TABLE reports.mail_mlists (
    ml_id   integer PRIMARY KEY,
    ml_name varchar
);

CREATE TABLE reports.rpt (
    rpt_id               integer PRIMARY KEY,
    parent_id            integer,
    group_id             integer,
    rpt_name             varchar,
    criteria             integer,
    objects              integer,
    events               integer,
    personal             integer,
    computers            integer,
    users                integer,
    tableview            integer,
    tablefilter          bytea,
    preview              integer,
    screenshot           bytea,
    fixedperiod          integer,
    datetime1            timestamp,
    datetime2            timestamp,
    period_id            integer,
    template_id          integer,
    preset_id            integer,
    sort_name            varchar,
    defaultrpt           integer,
    privlevel            integer,
    addfields            integer,
    description          varchar,
    is_critery_objevents integer,
    is_mtfilter_cards    integer,
    is_mtfilter_normal   integer,
    is_mtfilter_trouble  integer,
    is_mtfilter_fault    integer,
    is_critery_personal  integer,
    mtfilter_passtype    integer,
    mtfilter_perstype    integer,
    is_critery_computers integer,
    is_critery_users     integer
);

CREATE TABLE reports.rptcaptions (
    caption_id    integer PRIMARY KEY,
    objecttype    integer,
    objectname    varchar,
    subobjectname varchar,
    caption       varchar,
    fieldkind     varchar,
    fieldtype     varchar
);

CREATE TABLE reports.rptcolumns (
    rpt_id    integer,
    fieldname varchar,
    orderno   integer,
    width     integer
);

CREATE TABLE reports.rptcommon (
    orgid               integer PRIMARY KEY,
    orgname             varchar,
    orgtype             varchar,
    orglogo             bytea,
    orgdescr            varchar,
    orgwebsite          varchar,
    mailexport          integer,
    fromname            varchar,
    fromaddress         varchar,
    organization        varchar,
    signature           varchar,
    smtphost            varchar,
    smtpport            integer,
    login               varchar,
    passwrd             varchar,
    replacehelo         integer,
    userfilepath        varchar,
    taskfilepath        varchar,
    userfilename        varchar,
    taskfilename        varchar,
    is_set_rownum_limit smallint,
    rownum_limit        integer
);

CREATE TABLE reports.rptcomputers2 (
    rpt_id integer,
    wsid   integer,
    itype  smallint
);

CREATE TABLE reports.rptdateunits (
    unit_id   integer PRIMARY KEY,
    unit_name varchar
);

CREATE TABLE reports.rptdep2 (
    rpt_id integer,
    depid  integer,
    itype  integer
);

CREATE TABLE reports.rptevents2 (
    rpt_id            integer,
    nvc_id_for_events varchar,
    driverno          integer,
    deviceportno      integer,
    devicetype        integer,
    sdn               integer,
    msgtypesid        integer,
    messagecode       integer,
    messagetype       integer,
    priority          integer,
    driver_mask       integer
);

CREATE TABLE reports.rptforms (
    form_id   integer PRIMARY KEY,
    form_name varchar,
    form_data bytea
);

CREATE TABLE reports.rptgroups (
    group_id   integer PRIMARY KEY,
    group_name varchar
);

CREATE TABLE reports.rptobjects2 (
    rpt_id integer,
    objid  integer,
    itype  smallint
);

CREATE TABLE reports.rptperiods (
    period_id   integer PRIMARY KEY,
    period_name varchar,
    unit_id     integer,
    unit_count  integer
);

CREATE TABLE reports.rptpersonal2 (
    rpt_id   integer,
    personid integer,
    itype    smallint
);

CREATE TABLE reports.rptsort (
    sort_name varchar,
    fieldname varchar,
    orderno   integer
);

CREATE TABLE reports.rpttasks (
    rpt_id             integer,
    task_id            integer PRIMARY KEY,
    task_name          varchar,
    compname           varchar,
    comp_ip            varchar,
    task_account       varchar,
    task_password      varchar,
    out_name           varchar,
    out_format         smallint,
    out_path           varchar,
    form_id            integer,
    is_history         smallint,
    exportmail         bytea,
    is_mail            smallint,
    mail_from          varchar,
    mail_from_password varchar,
    mail_smtp_host     varchar,
    mail_msg_body      varchar
);

CREATE TABLE reports.rpttasks_accepts (
    task_id integer,
    mailto  varchar
);

CREATE TABLE reports.rpttemplates (
    template_id integer PRIMARY KEY,
    viewname    varchar,
    screenshot  bytea,
    sql         varchar,
    sqlempty    varchar,
    viewalias   varchar,
    template    bytea
);

CREATE TABLE reports.rptusers2 (
    rpt_id  integer,
    user_id integer,
    itype   smallint
);

CREATE SEQUENCE reports.grptcaptions;
CREATE SEQUENCE reports.grptcommon;
CREATE SEQUENCE reports.grptdateunits;
CREATE SEQUENCE reports.grptgroups;
CREATE SEQUENCE reports.grptperiods;
CREATE SEQUENCE reports.sq_mail_accepts;
CREATE SEQUENCE reports.sq_mail_mlists;
CREATE SEQUENCE reports.sq_rpt;

-- script

CREATE TABLE script.actions (
    action_id        integer PRIMARY KEY,
    script_device_id integer,
    target_device_id integer,
    action_type_id   integer,
    execution_order  integer,
    params           varchar
);

CREATE TABLE script.device_message_triggers (
    trigger_id             integer PRIMARY KEY,
    device_id              integer,
    driver_message_type_id integer,
    parameters             varchar
);

CREATE TABLE script.month_timetables (
    timetable_id integer PRIMARY KEY,
    month_flags  integer,
    day_number   integer,
    week_number  integer,
    kind         integer
);

CREATE TABLE script.once_timetables (
    timetable_id integer PRIMARY KEY,
    execute_date date
);

CREATE TABLE script.restricted_roles (
    script_device_id integer,
    operator_role_id integer
);

CREATE TABLE script.timetable_triggers (
    trigger_id   integer,
    timetable_id integer
);

CREATE TABLE script.timetables (
    timetable_id    integer PRIMARY KEY,
    type            integer,
    start_time      time,
    is_enabled      boolean,
    regard_holidays boolean,
    regard_halfdays boolean
);

CREATE TABLE script.triggers (
    trigger_id       integer PRIMARY KEY,
    script_device_id integer,
    type             integer
);

CREATE TABLE script.week_timetables (
    timetable_id integer PRIMARY KEY,
    days_flags   integer
);

CREATE SEQUENCE script.actions_action_id_seq;
CREATE SEQUENCE script.sq_script_number;
CREATE SEQUENCE script.timetables_timetable_id_seq;
CREATE SEQUENCE script.triggers_trigger_id_seq;

-- staff

CREATE TABLE staff.acclchange (
    reason      varchar,
    complstat   integer,
    acclcid     integer PRIMARY KEY,
    passid      integer,
    accesslevel integer,
    adatetime   timestamptz
);

CREATE TABLE staff.acclname (
    iscomplex              smallint,
    ver_startdate          timestamptz,
    rec_version            integer,
    def_approving_schemeid integer,
    accesslevel            integer PRIMARY KEY,
    alno                   integer,
    accesslevelname        varchar,
    isdefault              smallint,
    issimplified           smallint,
    oper_host              varchar,
    up_accesslevelname     varchar,
    create_date            timestamptz,
    operno                 integer,
    operation_mode         smallint,
    oper_ip_address        varchar
);

CREATE TABLE staff.acclrel (
    ord       integer,
    child_al  integer,
    parent_al integer
);

CREATE TABLE staff.bio_person (
    bio_index_id      integer,
    template          bytea,
    bio_person_id     integer PRIMARY KEY,
    duress            smallint,
    bio_index_comment varchar,
    personid          integer
);

CREATE TABLE staff.car_pass (
    create_date     timestamptz,
    oper_host       varchar,
    oper_ip_address varchar,
    operation_mode  integer,
    rec_version     integer,
    status          integer,
    enddate         timestamptz,
    cars_id_3       integer,
    cars_id_2       integer,
    ver_startdate   timestamptz,
    date_give       timestamptz,
    cp_id           integer PRIMARY KEY,
    passid          integer,
    operno          integer,
    date_create     timestamptz,
    order_num       integer,
    cars_id_1       integer,
    pass_num        varchar,
    date_return     timestamptz,
    startdate       timestamptz
);

CREATE TABLE staff.car_pass_item (
    order_num integer,
    cp_id     integer,
    cars_id   integer,
    cpi_id    integer PRIMARY KEY
);

CREATE TABLE staff.card (
    cardacc_issue           smallint,
    cardid                  integer PRIMARY KEY,
    createdate              timestamptz,
    returndate              timestamptz,
    carddomain              integer,
    cardabbr                varchar,
    cardstatus              integer,
    blocked                 integer,
    personid                integer,
    fullcardcode            varchar,
    ver_startdate           timestamptz,
    rec_version             integer,
    operno                  integer,
    operation_mode          smallint,
    oper_ip_address         varchar,
    oper_host               varchar,
    create_date             timestamptz,
    serialnumber            varchar,
    card_identifier_type_id integer,
    cardacc_type_card       smallint,
    master_mifareid         integer,
    prior_master_mifareid   integer,
    prior_mifer_card_status smallint
);

CREATE TABLE staff.card_identifier_type (
    identifier_type_name    varchar,
    card_identifier_type_id integer PRIMARY KEY
);

CREATE TABLE staff.cars (
    oper_host       varchar,
    car_description varchar,
    car_year        numeric,
    create_date     timestamptz,
    car_model       varchar,
    regno           varchar,
    cars_id         integer PRIMARY KEY,
    rec_version     numeric,
    oper_ip_address varchar,
    operation_mode  smallint,
    ver_startdate   timestamptz,
    operno          numeric,
    car_type_str    varchar,
    car_owner_str   varchar,
    car_volume      varchar,
    car_weight      varchar,
    car_color_str   varchar,
    car_photo       bytea,
    car_status      integer
);

CREATE TABLE staff.control_areas (
    enable_counter         boolean,
    enable_attendance      boolean,
    visible                boolean,
    control_area_id        integer PRIMARY KEY,
    level                  integer,
    parent_control_area_id integer,
    name                   varchar
);

CREATE TABLE staff.desktop_readers (
    id              integer PRIMARY KEY,
    libname         varchar,
    description     varchar,
    displayname     varchar,
    connection_type integer
);

CREATE TABLE staff.dictattr (
    corporate_code varchar,
    attribname     varchar,
    attributeid    integer PRIMARY KEY
);

CREATE TABLE staff.dictvals (
    dictvalid                    integer PRIMARY KEY,
    attributeid                  integer,
    attributeval                 varchar,
    def_al                       smallint,
    up_attributeval              varchar,
    dv_parentid                  integer,
    workplaceorg                 varchar,
    workplacedep                 varchar,
    ver_startdate                timestamptz,
    operno                       integer,
    operation_mode               integer,
    ican_free_in_out_in_worktime smallint,
    child_deps                   varchar,
    oper_ip_address              varchar,
    oper_host                    varchar,
    create_date                  timestamptz,
    isystem                      smallint
);

CREATE TABLE staff.holidays (
    holidaytype smallint,
    hdate       timestamp,
    name        varchar,
    n_no        integer
);

CREATE TABLE staff.mat_value (
    valfld9   varchar,
    valfld10  varchar,
    order_num integer,
    valfld11  varchar,
    valfld12  varchar,
    valfld13  varchar,
    valfld3   varchar,
    valfld2   varchar,
    valfld1   varchar,
    vpc_id    integer PRIMARY KEY,
    vp_id     integer,
    valfld14  varchar,
    valfld15  varchar,
    valfld16  varchar,
    valfld17  varchar,
    valfld18  varchar,
    valfld19  varchar,
    valfld20  varchar,
    dictvalid integer,
    valfld5   varchar,
    valfld4   varchar,
    valfld6   varchar,
    valfld7   varchar,
    valfld8   varchar
);

CREATE TABLE staff.mat_values_pass (
    vp_id         integer PRIMARY KEY,
    date_give     timestamptz,
    org_dictvalid integer,
    date_return   timestamptz,
    enddate       timestamptz,
    startdate     timestamptz,
    status        integer,
    to_export     integer,
    to_import     integer,
    add_person_id integer,
    mat_person_id integer,
    date_confirm  timestamptz,
    date_create   timestamptz,
    pass_num      varchar,
    passid        integer,
    operno        integer
);

CREATE TABLE staff.mifarehistory (
    mifareid  integer PRIMARY KEY,
    personid  integer,
    startdate timestamptz,
    enddate   timestamptz,
    userkeya  varchar,
    userkeyb  varchar,
    serialno  varchar,
    maincard  smallint,
    extparams varchar,
    sectorno  varchar,
    blockno   varchar,
    typecard  varchar,
    cardno    varchar
);

CREATE TABLE staff.pacclev (
    blockno     integer,
    accesslevel integer,
    subdeviceno integer
);

CREATE TABLE staff.pass (
    pincode                      varchar,
    pass_opsgroup_identification integer,
    pass_opsgroup_id             integer,
    pass_number                  varchar,
    create_date                  timestamptz,
    oper_host                    varchar,
    createdate                   timestamptz,
    alterdate                    timestamptz,
    operno                       integer,
    acceptperson                 integer,
    startdate                    timestamptz,
    enddate                      timestamptz,
    visitgoalid                  integer,
    confirmperson                integer,
    returnreasonid               integer,
    noapb                        integer,
    cardstatus                   integer,
    rec_version                  integer,
    ver_startdate                timestamptz,
    ps_comment                   varchar,
    is_mat                       smallint,
    passformid                   integer,
    unblockeddate                timestamptz,
    blockeddate                  timestamptz,
    blockedid                    integer,
    corp_code                    varchar,
    passtype                     smallint,
    starttime                    timestamptz,
    returndate                   timestamptz,
    endtime                      timestamptz,
    export_count                 integer,
    cp_id                        integer,
    route_sdn                    integer,
    acceptorgid                  integer,
    oper_ip_address              varchar,
    print_count                  integer,
    operation_mode               smallint,
    personid                     integer,
    cardid                       integer,
    passkindid                   integer,
    accesslevel                  integer,
    passid                       integer PRIMARY KEY,
    acceptdepid                  integer,
    activation_time              timestamptz
);

CREATE TABLE staff.pass_points (
    device_id       integer,
    control_area_id integer,
    incoming        boolean
);

CREATE TABLE staff.pass_set (
    file_name        varchar,
    name             varchar,
    bfoto_file_name  varchar,
    ps_confirm       integer,
    oprs_group_ident smallint,
    oprs_id          integer,
    setid            integer PRIMARY KEY,
    foto_file_name   varchar,
    passtype         smallint,
    passkindid       integer,
    privlevel        integer,
    def_al           smallint,
    is_mat           smallint,
    ord              integer,
    visible          smallint,
    def_passform     integer
);

CREATE TABLE staff.pass_set_def (
    defid      integer PRIMARY KEY,
    setid      integer,
    dictvalid  integer,
    is_dictval smallint,
    prf_id     integer
);

CREATE TABLE staff.person (
    addfld1                    varchar,
    addfld6                    varchar,
    addfld5                    varchar,
    addfld4                    varchar,
    addfld3                    varchar,
    addfld2                    varchar,
    postid                     integer,
    personid                   integer PRIMARY KEY,
    personcatid                integer,
    name                       varchar,
    firstname                  varchar,
    secondname                 varchar,
    tableno                    varchar,
    autotableno                integer,
    photo                      bytea,
    doctypeid                  integer,
    docser                     varchar,
    docno                      varchar,
    docissuedate               timestamp,
    docissueorganid            integer,
    birthdate                  timestamp,
    birthplace                 varchar,
    address                    varchar,
    sitizenshipid              integer,
    priority                   integer,
    depid                      integer,
    createdate                 timestamptz,
    canconfirmrequests         integer,
    phone                      varchar,
    create_date                timestamptz,
    oper_host                  varchar,
    oper_ip_address            varchar,
    comments                   varchar,
    is_photo_was_change        smallint,
    imay_give_direction        smallint,
    can_delete_physically      smallint,
    is_deleted                 smallint,
    operation_mode             smallint,
    operno                     integer,
    rec_version                integer,
    ver_startdate              timestamptz,
    oldid                      integer,
    act_post_id                integer,
    act_depid                  integer,
    constantaccess             smallint,
    blockedcount               integer,
    up_tableno                 varchar,
    up_secondname              varchar,
    up_firstname               varchar,
    up_name                    varchar,
    sex                        smallint,
    corp_code                  varchar,
    addfld20                   varchar,
    addfld19                   varchar,
    addfld18                   varchar,
    addfld17                   varchar,
    addfld16                   varchar,
    addfld15                   varchar,
    addfld14                   varchar,
    addfld13                   varchar,
    addfld12                   varchar,
    addfld11                   varchar,
    addfld10                   varchar,
    addfld9                    varchar,
    addfld8                    varchar,
    addfld7                    varchar,
    person_agreement_date      timestamp,
    is_person_agreement_exists integer
);

CREATE TABLE staff.person_locations (
    pass_id              numeric PRIMARY KEY,
    pass_point_device_id numeric,
    pass_time            timestamptz,
    message_type_id      numeric,
    control_area_id      numeric
);

CREATE TABLE staff.personfname (
    usefield    smallint,
    fldtype     smallint,
    fldname     varchar,
    fldstrid    varchar,
    id          integer PRIMARY KEY,
    itype       smallint,
    pos         smallint,
    fldrequired smallint
);

CREATE TABLE staff.profile_device_types (
    staff_profile_id integer,
    params           text,
    link_type        integer,
    device_type_id   integer
);

CREATE TABLE staff.profile_devices (
    params           text,
    device_id        integer,
    staff_profile_id integer,
    link_type        integer
);

CREATE TABLE staff.profile_passes (
    pass_id          integer,
    link_type        integer,
    check_type       integer,
    staff_profile_id integer
);

CREATE TABLE staff.profile_types (
    internal_id           integer,
    driver_type_id        integer,
    staff_profile_type_id integer PRIMARY KEY,
    name                  varchar,
    is_not_null           boolean,
    pass_link_type        integer
);

CREATE TABLE staff.profiles (
    staff_profile_type_id integer,
    name                  varchar,
    description           varchar,
    predifined            boolean,
    specific_params       text,
    staff_profile_id      integer PRIMARY KEY
);

CREATE TABLE staff.time_blocks (
    blockname    varchar,
    blockno      integer PRIMARY KEY,
    startdate    timestamp,
    period       smallint,
    elsnotusehol smallint,
    enddate      timestamp,
    parentid     integer
);

CREATE TABLE staff.time_zones (
    holiday   smallint,
    endtime   timestamp,
    starttime timestamp,
    day31     smallint,
    day30     smallint,
    day29     smallint,
    day28     smallint,
    day27     smallint,
    day26     smallint,
    day25     smallint,
    day24     smallint,
    day23     smallint,
    day22     smallint,
    day21     smallint,
    day20     smallint,
    day19     smallint,
    day18     smallint,
    day17     smallint,
    day16     smallint,
    day15     smallint,
    day14     smallint,
    day13     smallint,
    day12     smallint,
    day11     smallint,
    day10     smallint,
    day9      smallint,
    day8      smallint,
    holiday2  smallint,
    blockno   integer,
    saturday  smallint,
    friday    smallint,
    thirsday  smallint,
    wednesday smallint,
    teusday   smallint,
    monday    smallint,
    sunday    smallint,
    zonename  varchar,
    zoneno    integer PRIMARY KEY
);

CREATE TABLE staff.tmzones_devices (
    deviceid integer,
    blockno  integer
);

CREATE TABLE staff.ut_app_forms (
    ut_app_form_id integer PRIMARY KEY
);

CREATE TABLE staff.ut_applications (
    ut_application_id integer PRIMARY KEY
);

CREATE TABLE staff.ut_dep_roles (
    depid      integer,
    ut_role_id integer
);

CREATE TABLE staff.ut_form_items (
    ut_form_item_id numeric PRIMARY KEY,
    ut_app_form_id  numeric,
    nvc_item_name   varchar,
    nvc_comment     varchar,
    hide_or_disable boolean,
    parentid        numeric,
    igroup_num      numeric,
    imageindex      integer,
    iorder_num      numeric,
    field_is_off    boolean
);

CREATE TABLE staff.ut_form_items_roles (
    ut_role_id      bigint,
    ut_form_item_id bigint
);

CREATE TABLE staff.ut_reports_roles (
    ut_role_id   integer,
    rp_report_id integer
);

CREATE TABLE staff.ut_roles (
    nvc_rolename        varchar,
    nvc_comment         varchar,
    limit_access_dep    smallint,
    limit_access_rep    smallint,
    limit_ut_form_items smallint,
    ut_role_id          integer PRIMARY KEY
);

CREATE TABLE staff.ut_user_roles (
    operno     numeric,
    ut_role_id numeric
);

CREATE SEQUENCE staff.cars_cars_id_seq;
CREATE SEQUENCE staff.control_areas_control_area_id_seq;
CREATE SEQUENCE staff.gacclname;
CREATE SEQUENCE staff.gcard;
CREATE SEQUENCE staff.gdesktop_readers;
CREATE SEQUENCE staff.gdictvals;
CREATE SEQUENCE staff.gen_cpass_id;
CREATE SEQUENCE staff.gperson;
CREATE SEQUENCE staff.gtableno;
CREATE SEQUENCE staff.gtmzones;
CREATE SEQUENCE staff.profile_types_staff_profile_type_id_seq;
CREATE SEQUENCE staff.profiles_staff_profile_id_seq;
CREATE SEQUENCE staff.sq_acclchange;
CREATE SEQUENCE staff.sq_bio_person;
CREATE SEQUENCE staff.sq_cardacc_curvalue;
CREATE SEQUENCE staff.sq_cars;
CREATE SEQUENCE staff.sq_cpitem;
CREATE SEQUENCE staff.sq_mifarehistory;
CREATE SEQUENCE staff.sq_pass;
CREATE SEQUENCE staff.sq_pass_num_car_pass;
CREATE SEQUENCE staff.sq_pass_num_const;
CREATE SEQUENCE staff.sq_pass_num_mat_values_pass;
CREATE SEQUENCE staff.sq_pass_num_once;
CREATE SEQUENCE staff.sq_pass_num_temp;
CREATE SEQUENCE staff.sq_pass_set;
CREATE SEQUENCE staff.sq_pass_set_def;
CREATE SEQUENCE staff.sq_personfname;
CREATE SEQUENCE staff.sq_ut_app_forms;
CREATE SEQUENCE staff.sq_ut_applications;
CREATE SEQUENCE staff.sq_ut_form_items;
CREATE SEQUENCE staff.sq_ut_roles;
CREATE SEQUENCE staff.sq_vpass;
CREATE SEQUENCE staff.sq_vpass_c;

-- webpers

CREATE TABLE webpers.pass_approving_records (
    recordtime               timestamptz,
    operator_id              integer,
    pass_approving_record_id integer PRIMARY KEY,
    status                   varchar,
    passid                   integer,
    comments                 varchar
);

-- Called by the import after it has loaded the audit history tables. The database has no audit
-- triggers to switch on, so the function only returns.
CREATE FUNCTION audit.turn_triggers_on() RETURNS void
    LANGUAGE plpgsql
AS $$
BEGIN
    RETURN;
END;
$$;

-- The import checks the latest update_version against the version it requires (2.1.13).
INSERT INTO common.db_history (db_history_id, update_version, update_date)
VALUES (1, '2.1.13', now());
