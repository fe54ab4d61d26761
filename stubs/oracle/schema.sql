-- Stands in for the Oracle source schema: every table and column the export reads, the sequences
-- it reads, USER_SEQUENCES, and the two rows it needs (DB_HISTORY, BCONSTS). Oracle syntax, loaded
-- by server.sh into MariaDB under sql_mode=ORACLE (DATE holds a time, NUMBER is DECIMAL, RAW is
-- VARBINARY). OFFSET, FULLTEXT and SQL are reserved in MariaDB only, so they are quoted here.

CREATE TABLE acclchange (
    accesslevel NUMBER(10),
    acclcid     NUMBER(10),
    adatetime   DATE,
    complstat   NUMBER(10),
    passid      NUMBER(10),
    reason      VARCHAR2(255)
);

CREATE TABLE acclname (
    accesslevel            NUMBER(10),
    accesslevelname        VARCHAR2(255),
    alno                   NUMBER(10),
    create_date            DATE,
    def_approving_schemeid NUMBER(10),
    iscomplex              NUMBER(10),
    isdefault              NUMBER(10),
    issimplified           NUMBER(10),
    operation_mode         NUMBER(10),
    operno                 NUMBER(10),
    oper_host              VARCHAR2(255),
    oper_ip_address        VARCHAR2(255),
    rec_version            NUMBER(10),
    up_accesslevelname     VARCHAR2(255),
    ver_startdate          DATE
);

CREATE TABLE acclname_history (
    accesslevel     NUMBER(20,4),
    accesslevelname VARCHAR2(255),
    create_date     DATE,
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    opertype        NUMBER(10),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    ver_enddate     DATE,
    ver_startdate   DATE
);

CREATE TABLE acclrel (
    child_al  NUMBER(10),
    ord       NUMBER(10),
    parent_al NUMBER(10)
);

CREATE TABLE ad_users (
    ad_user_id  NUMBER(10),
    fullname    VARCHAR2(255),
    is_blocked  NUMBER(10),
    is_deleted  NUMBER(10),
    is_exported NUMBER(10),
    personid    NUMBER(10),
    uuid        RAW(16)
);

CREATE TABLE alarm_reason (
    create_date     DATE,
    id              NUMBER(10),
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    text            VARCHAR2(255),
    ver_startdate   DATE
);

CREATE TABLE alarm_reason_history (
    create_date     DATE,
    id              NUMBER(10),
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    opertype        NUMBER(10),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    text            VARCHAR2(255),
    ver_enddate     DATE,
    ver_startdate   DATE
);

CREATE TABLE attached_cameras (
    attcamid        NUMBER(20,4),
    camid1          NUMBER(20,4),
    camid2          NUMBER(20,4),
    camid3          NUMBER(20,4),
    camid4          NUMBER(20,4),
    camid5          NUMBER(20,4),
    camid6          NUMBER(20,4),
    camid7          NUMBER(20,4),
    camid8          NUMBER(20,4),
    msgid           NUMBER(20,4),
    serversessionid NUMBER(20,4),
    sessionid       NUMBER(20,4)
);

CREATE TABLE attached_coordinates (
    altitude           NUMBER(20,6),
    course             NUMBER(20,6),
    horizontalaccuracy NUMBER(20,6),
    latitude           NUMBER(20,6),
    longitude          NUMBER(20,6),
    msgid              NUMBER(10),
    serversessionid    NUMBER(10),
    sessionid          NUMBER(10),
    speed              NUMBER(20,6),
    verticalaccuracy   NUMBER(20,6)
);

CREATE TABLE attached_images (
    image           BLOB,
    msgid           NUMBER(10),
    serversessionid NUMBER(10),
    sessionid       NUMBER(10)
);

CREATE TABLE attendance (
    adatetime            DATE,
    cardid               NUMBER(10),
    comments             VARCHAR2(255),
    ctrlareid            NUMBER(10),
    id                   NUMBER(10),
    inserted_from_atdpro NUMBER(10),
    is_entrance          NUMBER(10),
    personid             NUMBER(10)
);

CREATE TABLE bconsts (
    const_group VARCHAR2(255),
    const_name  VARCHAR2(255),
    const_value VARCHAR2(255),
    id          NUMBER(10)
);

CREATE TABLE bio_person (
    bio_index_comment VARCHAR2(255),
    bio_index_id      NUMBER(10),
    bio_person_id     NUMBER(10),
    duress            NUMBER(10),
    personid          NUMBER(10),
    template          BLOB
);

CREATE TABLE bmsg (
    bcolor          NUMBER(20,4),
    camid           NUMBER(20,4),
    cardid          NUMBER(20,4),
    comments        VARCHAR2(255),
    datetime        DATE,
    devicetype      NUMBER(20,4),
    fcolor          NUMBER(20,4),
    "fulltext"      VARCHAR2(255),
    gid             NUMBER(20,4),
    id              NUMBER(20,4),
    msgcode         NUMBER(20,4),
    msgtext         VARCHAR2(255),
    msgtype         NUMBER(20,4),
    passid          NUMBER(20,4),
    passtype        NUMBER(20,4),
    pass_number     VARCHAR2(255),
    personid        NUMBER(20,4),
    personpresent   NUMBER(20,4),
    priority        NUMBER(20,4),
    serversessionid NUMBER(20,4),
    serv_id         VARCHAR2(255),
    sessionid       NUMBER(20,4),
    sourcedevid     NUMBER(20,4),
    videofile       VARCHAR2(255)
);

CREATE TABLE bmsgconfirm (
    alarm_reason_id NUMBER(20,4),
    comment_text    VARCHAR2(255),
    confirmid       NUMBER(20,4),
    confirmtime     DATE,
    msgid           NUMBER(20,4),
    serversessionid NUMBER(20,4),
    sessionid       NUMBER(20,4),
    userid          NUMBER(20,4)
);

CREATE TABLE bsession (
    clienttype      NUMBER(20,4),
    close_fault     NUMBER(20,4),
    endtime         DATE,
    serversessionid NUMBER(20,4),
    sessionid       NUMBER(20,4),
    starttime       DATE,
    userid          NUMBER(20,4),
    wsid            NUMBER(20,4)
);

CREATE TABLE b_audit_filter (
    adv_filter         VARCHAR2(255),
    adv_filter_caption VARCHAR2(255),
    filter_id          NUMBER(10),
    itype              NUMBER(10),
    opername           VARCHAR2(255)
);

CREATE TABLE b_audit_filter_fields (
    code_type       NUMBER(10),
    field_caption   VARCHAR2(255),
    field_name      VARCHAR2(255),
    filter_field_id NUMBER(10),
    itype           NUMBER(10)
);

CREATE TABLE b_audit_filter_fragments (
    filter_field_id          NUMBER(10),
    filter_fragment_id       NUMBER(10),
    filter_fragment_type_id  NUMBER(10),
    filter_id                NUMBER(10),
    filter_operation_type_id NUMBER(10),
    filter_value             VARCHAR2(255),
    nn                       NUMBER(10)
);

CREATE TABLE b_audit_filter_fragment_types (
    filter_fragment_caption VARCHAR2(255),
    filter_fragment_type_id NUMBER(10)
);

CREATE TABLE b_audit_filter_operation_types (
    filter_operation_type_id NUMBER(10),
    fl_blob                  NUMBER(10),
    fl_char                  NUMBER(10),
    fl_date                  NUMBER(10),
    fl_number                NUMBER(10),
    fl_value                 NUMBER(10),
    operation_caption        VARCHAR2(255),
    operation_hint           VARCHAR2(255)
);

CREATE TABLE card (
    blocked                 NUMBER(10),
    cardabbr                VARCHAR2(255),
    cardacc_issue           NUMBER(10),
    cardacc_type_card       NUMBER(10),
    carddomain              NUMBER(10),
    cardid                  NUMBER(10),
    cardstatus              NUMBER(10),
    card_identifier_type_id NUMBER(10),
    card_uid                RAW(16),
    createdate              DATE,
    create_date             DATE,
    fullcardcode            VARCHAR2(255),
    master_mifareid         NUMBER(10),
    operation_mode          NUMBER(10),
    operno                  NUMBER(10),
    oper_host               VARCHAR2(255),
    oper_ip_address         VARCHAR2(255),
    owner_uid               RAW(16),
    personid                NUMBER(10),
    prior_master_mifareid   NUMBER(10),
    prior_mifer_card_status NUMBER(10),
    rec_version             NUMBER(10),
    returndate              DATE,
    serialnumber            VARCHAR2(255),
    version                 NUMBER(10),
    ver_startdate           DATE
);

CREATE TABLE card_history (
    cardabbr        VARCHAR2(255),
    carddomain      NUMBER(20,4),
    cardid          NUMBER(10),
    cardstatus      NUMBER(20,4),
    create_date     DATE,
    fullcardcode    VARCHAR2(255),
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    opertype        NUMBER(10),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    ver_enddate     DATE,
    ver_startdate   DATE
);

CREATE TABLE card_identifier_type (
    card_identifier_type_id NUMBER(10),
    identifier_type_name    VARCHAR2(255)
);

CREATE TABLE cars (
    cars_id         NUMBER(10),
    car_color_str   VARCHAR2(255),
    car_description VARCHAR2(255),
    car_model       VARCHAR2(255),
    car_owner_str   VARCHAR2(255),
    car_photo       BLOB,
    car_status      NUMBER(10),
    car_type_str    VARCHAR2(255),
    car_volume      VARCHAR2(255),
    car_weight      VARCHAR2(255),
    car_year        NUMBER(20,4),
    create_date     DATE,
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    oper_host       VARCHAR2(255),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    regno           VARCHAR2(255),
    ver_startdate   DATE
);

CREATE TABLE cars_history (
    cars_id         NUMBER(10),
    car_color_str   VARCHAR2(255),
    car_description VARCHAR2(255),
    car_model       VARCHAR2(255),
    car_owner_str   VARCHAR2(255),
    car_photo       BLOB,
    car_status      NUMBER(10),
    car_type_str    VARCHAR2(255),
    car_volume      VARCHAR2(255),
    car_weight      VARCHAR2(255),
    car_year        NUMBER(20,4),
    create_date     DATE,
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    opertype        NUMBER(10),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    regno           VARCHAR2(255),
    ver_enddate     DATE,
    ver_startdate   DATE
);

CREATE TABLE car_pass (
    cars_id_1       NUMBER(10),
    cars_id_2       NUMBER(10),
    cars_id_3       NUMBER(10),
    cp_id           NUMBER(10),
    create_date     DATE,
    date_create     DATE,
    date_give       DATE,
    date_return     DATE,
    enddate         DATE,
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    oper_host       VARCHAR2(255),
    oper_ip_address VARCHAR2(255),
    order_num       NUMBER(10),
    passid          NUMBER(10),
    pass_num        VARCHAR2(255),
    rec_version     NUMBER(10),
    startdate       DATE,
    status          NUMBER(10),
    ver_startdate   DATE
);

CREATE TABLE car_pass_history (
    cars_id_1       NUMBER(10),
    cars_id_2       NUMBER(10),
    cars_id_3       NUMBER(10),
    cp_id           NUMBER(10),
    create_date     DATE,
    date_create     DATE,
    date_give       DATE,
    date_return     DATE,
    enddate         DATE,
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    opertype        NUMBER(10),
    oper_ip_address VARCHAR2(255),
    order_num       NUMBER(10),
    passid          NUMBER(10),
    pass_num        VARCHAR2(255),
    rec_version     NUMBER(10),
    startdate       DATE,
    status          NUMBER(10),
    ver_enddate     DATE,
    ver_startdate   DATE
);

CREATE TABLE car_pass_item (
    cars_id   NUMBER(10),
    cpi_id    NUMBER(10),
    cp_id     NUMBER(10),
    order_num NUMBER(10)
);

CREATE TABLE db_history (
    id          NUMBER(10),
    productname VARCHAR2(255),
    updatedate  DATE,
    version     VARCHAR2(255)
);

CREATE TABLE desktop_readers (
    connection_type NUMBER(10),
    description     VARCHAR2(255),
    displayname     VARCHAR2(255),
    id              NUMBER(10),
    libname         VARCHAR2(255)
);

CREATE TABLE devicemenudefinition (
    actionid      NUMBER(10),
    allowedstates VARCHAR2(255),
    caption       VARCHAR2(255),
    defaultaction NUMBER(10),
    definitionid  NUMBER(10),
    devtype       NUMBER(10),
    driverid      NUMBER(10),
    itemorder     NUMBER(10),
    linebefore    NUMBER(10),
    verifytype    NUMBER(10)
);

CREATE TABLE devices (
    create_date     DATE,
    devicename      VARCHAR2(255),
    deviceportno    NUMBER(10),
    driverno        NUMBER(10),
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    socketport      NUMBER(10),
    ver_startdate   DATE
);

CREATE TABLE devices_history (
    create_date     DATE,
    devicename      VARCHAR2(255),
    deviceportno    NUMBER(10),
    driverno        NUMBER(10),
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    opertype        NUMBER(10),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    socketport      NUMBER(10),
    ver_enddate     DATE,
    ver_startdate   DATE
);

CREATE TABLE device_message_trigger (
    msgtype_id NUMBER(10),
    parameters VARCHAR2(255),
    sdn        NUMBER(10),
    trigger_id NUMBER(10)
);

CREATE TABLE dictattr (
    attribname     VARCHAR2(255),
    attributeid    NUMBER(10),
    corporate_code VARCHAR2(255)
);

CREATE TABLE dictvals (
    attributeid                  NUMBER(10),
    attributeval                 VARCHAR2(255),
    child_deps                   VARCHAR2(255),
    create_date                  DATE,
    def_al                       NUMBER(10),
    dictionary_value_uid         RAW(16),
    dictvalid                    NUMBER(10),
    dv_parentid                  NUMBER(10),
    ican_free_in_out_in_worktime NUMBER(10),
    isystem                      NUMBER(10),
    operation_mode               NUMBER(10),
    operno                       NUMBER(10),
    oper_host                    VARCHAR2(255),
    oper_ip_address              VARCHAR2(255),
    owner_uid                    RAW(16),
    rec_version                  NUMBER(10),
    up_attributeval              VARCHAR2(255),
    version                      NUMBER(10),
    ver_startdate                DATE,
    workplacedep                 VARCHAR2(255),
    workplaceorg                 VARCHAR2(255)
);

CREATE TABLE dictvals_history (
    attributeid     NUMBER(10),
    attributeval    VARCHAR2(255),
    create_date     DATE,
    dictvalid       NUMBER(10),
    dv_parentid     NUMBER(10),
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    opertype        NUMBER(10),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    ver_enddate     DATE,
    ver_startdate   DATE,
    workplacedep    VARCHAR2(255),
    workplaceorg    VARCHAR2(255)
);

CREATE TABLE doorzone (
    calcrams     NUMBER(10),
    doorzonename VARCHAR2(255),
    doorzoneno   NUMBER(10),
    dzlevel      NUMBER(10),
    parent       NUMBER(10),
    useinwtp     NUMBER(10),
    visible      NUMBER(10)
);

CREATE TABLE drivers (
    alwaysoneportperdrv          NUMBER(10),
    drivername                   VARCHAR2(255),
    driverno                     NUMBER(10),
    drv_canmodifyhwopsgroup      NUMBER(10),
    drv_opsallowfewhwinsw        NUMBER(10),
    drv_opsgroupdevtypefilter_id NUMBER(10),
    maxdrvcount                  NUMBER(10),
    useport                      NUMBER(10)
);

CREATE TABLE driversversions (
    currentversion VARCHAR2(255),
    driverid       NUMBER(10)
);

CREATE TABLE dzdef (
    doorno     NUMBER(10),
    doorzoneno NUMBER(10),
    input      NUMBER(10)
);

CREATE TABLE globparams (
    card_input_type     NUMBER(10),
    card_view_type      NUMBER(10),
    defpersonpriority   NUMBER(10),
    edittemppass        NUMBER(10),
    enablemsgrouting    NUMBER(10),
    gsmport             NUMBER(10),
    gsmserver           NUMBER(10),
    msglifetime         NUMBER(10),
    orgaddress          VARCHAR2(255),
    orgemblem           BLOB,
    orgname             VARCHAR2(255),
    passactivatetime    NUMBER(10),
    passdelmode         NUMBER(10),
    photowidth          NUMBER(10),
    pinlength           NUMBER(10),
    pradmbackuppath     VARCHAR2(255),
    pradmday            NUMBER(10),
    pradmleave          NUMBER(10),
    pradmmode           NUMBER(10),
    pradmperiod         NUMBER(10),
    pradmtime           DATE,
    protflags           NUMBER(10),
    protmode            NUMBER(10),
    protserver          NUMBER(10),
    rconstpassfields    NUMBER(10),
    repl_enable         NUMBER(10),
    restrictconstpass   NUMBER(10),
    ronceonlypassfields NUMBER(10),
    rtemppassfields     NUMBER(10),
    savedeptreepos      NUMBER(10),
    serveroracle        VARCHAR2(255),
    showobsoletemsgs    NUMBER(10),
    sid                 NUMBER(10),
    snapshottype        NUMBER(10),
    tmsynconstart       NUMBER(10),
    tmsyncperiod        NUMBER(10),
    tmsyncserver        NUMBER(10),
    usedesktopreader    NUMBER(10),
    usekomak            NUMBER(10),
    usesites            NUMBER(10),
    wtpadmbackuppath    VARCHAR2(255),
    wtpadmday           NUMBER(10),
    wtpadmleave         NUMBER(10),
    wtpadmmode          NUMBER(10),
    wtpadmperiod        NUMBER(10),
    wtpadmtime          DATE,
    wtpbreaktime        DATE,
    wtpntend            DATE,
    wtpntstart          DATE,
    wtpovertime1        DATE,
    wtpregulartime      DATE,
    wtproundtype        NUMBER(10),
    wtpworktimetype     NUMBER(10)
);

CREATE TABLE holidays (
    hdate       DATE,
    holidaytype NUMBER(10),
    name        VARCHAR2(255),
    n_no        NUMBER(10)
);

CREATE TABLE lastplace (
    activatetime DATE,
    ctrlareaid   NUMBER(20,4),
    lastdevice   NUMBER(20,4),
    msgid        NUMBER(20,4),
    passid       NUMBER(10),
    passtime     DATE
);

CREATE TABLE mail_accepts (
    ma_id  NUMBER(10),
    mailto VARCHAR2(255)
);

CREATE TABLE mail_agg_mlists_accepts (
    ml_id NUMBER(10),
    ma_id NUMBER(10)
);

CREATE TABLE mail_mlists (
    ml_id   NUMBER(10),
    ml_name VARCHAR2(255)
);

CREATE TABLE maps (
    map_id         NUMBER(10),
    mapsetid       NUMBER(10),
    map_content_id NUMBER(10),
    name           VARCHAR2(255)
);

CREATE TABLE mapsets (
    mapsetid NUMBER(10),
    name     VARCHAR2(255)
);

CREATE TABLE map_content (
    blob_content   BLOB,
    filename       VARCHAR2(255),
    format         VARCHAR2(255),
    map_content_id NUMBER(10),
    name           VARCHAR2(255)
);

CREATE TABLE map_devices (
    elementtype NUMBER(10),
    left_       NUMBER(20,6),
    map_id      NUMBER(10),
    mdev_id     NUMBER(10),
    p1          NUMBER(10),
    p2          NUMBER(10),
    p3          NUMBER(10),
    p4          NUMBER(10),
    p5          NUMBER(10),
    p6          NUMBER(10),
    p7          NUMBER(10),
    p8          NUMBER(10),
    priority    NUMBER(10),
    rotation    NUMBER(10),
    shownorm    NUMBER(10),
    state       NUMBER(10),
    subdevid    NUMBER(10),
    top_        NUMBER(20,6),
    viewtype    NUMBER(10),
    zoom        NUMBER(20,6)
);

CREATE TABLE map_poly (
    map_poly_id NUMBER(10),
    map_id      NUMBER(10),
    name        VARCHAR2(255),
    coordinates VARCHAR2(255),
    color       NUMBER(10)
);

CREATE TABLE map_preset (
    map_preset_id NUMBER(10),
    map_id        NUMBER(10),
    name          VARCHAR2(255),
    left_         NUMBER(20,6),
    top_          NUMBER(20,6),
    zoom          NUMBER(20,6)
);

CREATE TABLE mat_value (
    dictvalid NUMBER(10),
    order_num NUMBER(10),
    valfld1   VARCHAR2(255),
    valfld10  VARCHAR2(255),
    valfld11  VARCHAR2(255),
    valfld12  VARCHAR2(255),
    valfld13  VARCHAR2(255),
    valfld14  VARCHAR2(255),
    valfld15  VARCHAR2(255),
    valfld16  VARCHAR2(255),
    valfld17  VARCHAR2(255),
    valfld18  VARCHAR2(255),
    valfld19  VARCHAR2(255),
    valfld2   VARCHAR2(255),
    valfld20  VARCHAR2(255),
    valfld3   VARCHAR2(255),
    valfld4   VARCHAR2(255),
    valfld5   VARCHAR2(255),
    valfld6   VARCHAR2(255),
    valfld7   VARCHAR2(255),
    valfld8   VARCHAR2(255),
    valfld9   VARCHAR2(255),
    vpc_id    NUMBER(10),
    vp_id     NUMBER(10)
);

CREATE TABLE mat_values_pass (
    add_person_id NUMBER(10),
    date_confirm  DATE,
    date_create   DATE,
    date_give     DATE,
    date_return   DATE,
    enddate       DATE,
    mat_person_id NUMBER(10),
    operno        NUMBER(10),
    org_dictvalid NUMBER(10),
    passid        NUMBER(10),
    pass_num      VARCHAR2(255),
    startdate     DATE,
    status        NUMBER(10),
    to_export     NUMBER(10),
    to_import     NUMBER(10),
    vp_id         NUMBER(10)
);

CREATE TABLE messages (
    drvcode     NUMBER(10),
    messageid   NUMBER(10),
    priority    NUMBER(10),
    sound       VARCHAR2(255),
    subdeviceno NUMBER(10),
    text        VARCHAR2(255)
);

CREATE TABLE mifarehistory (
    blockno   VARCHAR2(255),
    cardno    VARCHAR2(255),
    enddate   DATE,
    extparams VARCHAR2(255),
    maincard  NUMBER(10),
    mifareid  NUMBER(10),
    personid  NUMBER(10),
    sectorno  VARCHAR2(255),
    serialno  VARCHAR2(255),
    startdate DATE,
    typecard  VARCHAR2(255),
    userkeya  VARCHAR2(255),
    userkeyb  VARCHAR2(255)
);

CREATE TABLE month_timetable (
    day_of_month NUMBER(10),
    day_of_week  NUMBER(10),
    months_flags NUMBER(10),
    timetable_id NUMBER(10),
    week         NUMBER(10)
);

CREATE TABLE mr (
    is_visible NUMBER(10),
    mr_id      NUMBER(10),
    mr_name    VARCHAR2(255)
);

CREATE TABLE msgtypes (
    devicetype     NUMBER(10),
    driverid       NUMBER(10),
    id             NUMBER(10),
    messagecode    NUMBER(10),
    messagetext    VARCHAR2(255),
    newstate       NUMBER(10),
    passdirection  NUMBER(10),
    priority       NUMBER(10),
    useinctrlareas NUMBER(10)
);

CREATE TABLE net (
    compname        VARCHAR2(255),
    create_date     DATE,
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    socketport      NUMBER(10),
    ver_startdate   DATE
);

CREATE TABLE net_history (
    compname        VARCHAR2(255),
    create_date     DATE,
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    opertype        NUMBER(10),
    oper_ip_address VARCHAR2(255),
    rec_version     NUMBER(10),
    socketport      NUMBER(10),
    ver_enddate     DATE,
    ver_startdate   DATE
);

CREATE TABLE once_timetable (
    execute_date DATE,
    timetable_id NUMBER(10)
);

CREATE TABLE operprofile (
    autoswitch                   NUMBER(10),
    bp_accl_templ_cc             NUMBER(10),
    bp_canblock                  NUMBER(10),
    bp_can_show_p_data_in_search NUMBER(10),
    bp_const                     NUMBER(10),
    bp_const_addfields           NUMBER(10),
    bp_filter_orgdep             NUMBER(10),
    bp_once                      NUMBER(10),
    bp_once_addfields            NUMBER(10),
    bp_readeraction              NUMBER(10),
    bp_scoc_search               NUMBER(10),
    bp_snapshot_type             NUMBER(10),
    bp_temp                      NUMBER(10),
    bp_temp_addfields            NUMBER(10),
    bp_usecomplex                NUMBER(10),
    bp_usesimple                 NUMBER(10),
    dvblockedreason              NUMBER(10),
    dvdocissueorgan              NUMBER(10),
    dvdoctype                    NUMBER(10),
    dvorg                        NUMBER(10),
    dvpassform                   NUMBER(10),
    dvpasskind                   NUMBER(10),
    dvperscat                    NUMBER(10),
    dvpost                       NUMBER(10),
    dvreturnreason               NUMBER(10),
    dvsitizenship                NUMBER(10),
    dvvalues                     NUMBER(10),
    dvvisitgoal                  NUMBER(10),
    extmsgclosetime              NUMBER(10),
    extmsgviewflags              NUMBER(10),
    globalsearch                 NUMBER(10),
    is_default                   NUMBER(10),
    lboxmode                     NUMBER(10),
    mapsetid                     NUMBER(10),
    mapswitchprior               NUMBER(10),
    mintroubleprior              NUMBER(10),
    msgviewflags                 NUMBER(10),
    profileid                    NUMBER(10),
    profilename                  VARCHAR2(255),
    toolpanels                   NUMBER(10),
    use_confirmed_comments       NUMBER(10)
);

CREATE TABLE opers (
    canconfirmrequests NUMBER(10),
    create_date        DATE,
    isactive           NUMBER(10),
    isldapuser         NUMBER(10),
    operation_mode     NUMBER(10),
    opername           VARCHAR2(255),
    operno             NUMBER(10),
    oper_ip_address    VARCHAR2(255),
    personid           NUMBER(10),
    profilename        NUMBER(10),
    pwd                VARCHAR2(255),
    rec_version        NUMBER(10),
    ver_startdate      DATE
);

CREATE TABLE opers_history (
    canconfirmrequests NUMBER(10),
    create_date        DATE,
    isactive           NUMBER(10),
    operation_mode     NUMBER(10),
    opername           VARCHAR2(255),
    operno             NUMBER(10),
    operno_history     NUMBER(10),
    opertype           NUMBER(10),
    oper_ip_address    VARCHAR2(255),
    personid           NUMBER(10),
    profilename        NUMBER(10),
    rec_version        NUMBER(10),
    ver_enddate        DATE,
    ver_startdate      DATE
);

CREATE TABLE oper_settings (
    operno        NUMBER(10),
    setting_name  VARCHAR2(255),
    setting_value VARCHAR2(255)
);

CREATE TABLE opgroups (
    opgroupid   NUMBER(10),
    opgroupname VARCHAR2(255)
);

CREATE TABLE opprivs (
    opcode     NUMBER(10),
    opgroupid  NUMBER(10),
    opname     VARCHAR2(255),
    oppriority NUMBER(10)
);

CREATE TABLE opsgroup (
    opsg_address   NUMBER(10),
    opsg_canmodify NUMBER(10),
    opsg_din       NUMBER(10),
    opsg_id        NUMBER(10),
    opsg_name      VARCHAR2(255),
    opsg_type      NUMBER(10)
);

CREATE TABLE opsgroup_hw_content (
    opsg_hwc_candisarm NUMBER(10),
    opsg_hwc_hw_id     NUMBER(10),
    opsg_hwc_sdn       NUMBER(10)
);

CREATE TABLE opsgroup_sw_content (
    opsg_swc_hw_id NUMBER(10),
    opsg_swc_sw_id NUMBER(10)
);

CREATE TABLE organizational_units (
    accesslevel_id NUMBER(10),
    dep_id         NUMBER(10),
    id             NUMBER(10),
    is_deleted     NUMBER(10),
    ou_name        VARCHAR2(255),
    ou_uid         RAW(16)
);

CREATE TABLE pacclev (
    accesslevel NUMBER(10),
    blockno     NUMBER(10),
    subdeviceno NUMBER(10)
);

CREATE TABLE pass (
    acceptdepid                  NUMBER(10),
    acceptorgid                  NUMBER(10),
    acceptperson                 NUMBER(10),
    accesslevel                  NUMBER(10),
    alterdate                    DATE,
    blockeddate                  DATE,
    blockedid                    NUMBER(10),
    cardid                       NUMBER(10),
    cardstatus                   NUMBER(10),
    confirmperson                NUMBER(10),
    corp_code                    VARCHAR2(255),
    cp_id                        NUMBER(10),
    createdate                   DATE,
    create_date                  DATE,
    enddate                      DATE,
    endtime                      DATE,
    export_count                 NUMBER(10),
    is_mat                       NUMBER(10),
    noapb                        NUMBER(10),
    operation_mode               NUMBER(10),
    operno                       NUMBER(10),
    oper_host                    VARCHAR2(255),
    oper_ip_address              VARCHAR2(255),
    owner_uid                    RAW(16),
    passformid                   NUMBER(10),
    passid                       NUMBER(10),
    passkindid                   NUMBER(10),
    passtype                     NUMBER(10),
    pass_number                  VARCHAR2(255),
    pass_opsgroup_id             NUMBER(10),
    pass_opsgroup_identification NUMBER(10),
    pass_uid                     RAW(16),
    personid                     NUMBER(10),
    pincode                      VARCHAR2(255),
    print_count                  NUMBER(10),
    ps_comment                   VARCHAR2(255),
    rec_version                  NUMBER(10),
    returndate                   DATE,
    returnreasonid               NUMBER(10),
    route_sdn                    NUMBER(10),
    startdate                    DATE,
    starttime                    DATE,
    unblockeddate                DATE,
    version                      NUMBER(10),
    version_properties           NUMBER(10),
    ver_startdate                DATE,
    visitgoalid                  NUMBER(10)
);

CREATE TABLE pass_approving_status (
    comments   VARCHAR2(255),
    id         NUMBER(10),
    operno     NUMBER(10),
    passid     NUMBER(10),
    recordtime DATE,
    status     VARCHAR2(255)
);

CREATE TABLE pass_history (
    accesslevel     NUMBER(10),
    blockeddate     DATE,
    blockedid       NUMBER(10),
    cardid          NUMBER(10),
    cardstatus      NUMBER(10),
    confirmperson   NUMBER(10),
    create_date     DATE,
    enddate         DATE,
    export_count    NUMBER(10),
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    opertype        NUMBER(10),
    oper_ip_address VARCHAR2(255),
    passid          NUMBER(10),
    passkindid      NUMBER(10),
    passtype        NUMBER(10),
    personid        NUMBER(10),
    pincode         VARCHAR2(255),
    print_count     NUMBER(10),
    rec_version     NUMBER(10),
    returndate      DATE,
    returnreasonid  NUMBER(10),
    startdate       DATE,
    unblockeddate   DATE,
    ver_enddate     DATE,
    ver_startdate   DATE,
    visitgoalid     NUMBER(10)
);

CREATE TABLE pass_set (
    bfoto_file_name  VARCHAR2(255),
    def_al           NUMBER(10),
    def_passform     NUMBER(10),
    file_name        VARCHAR2(255),
    foto_file_name   VARCHAR2(255),
    is_mat           NUMBER(10),
    name             VARCHAR2(255),
    oprs_group_ident NUMBER(10),
    oprs_id          NUMBER(10),
    ord              NUMBER(10),
    passkindid       NUMBER(10),
    passtype         NUMBER(10),
    privlevel        NUMBER(10),
    ps_confirm       NUMBER(10),
    setid            NUMBER(10),
    visible          NUMBER(10)
);

CREATE TABLE pass_set_def (
    defid      NUMBER(10),
    dictvalid  NUMBER(10),
    is_dictval NUMBER(10),
    prf_id     NUMBER(10),
    setid      NUMBER(10)
);

CREATE TABLE person (
    act_depid                  NUMBER(10),
    act_post_id                NUMBER(10),
    addfld1                    VARCHAR2(255),
    addfld10                   VARCHAR2(255),
    addfld11                   VARCHAR2(255),
    addfld12                   VARCHAR2(255),
    addfld13                   VARCHAR2(255),
    addfld14                   VARCHAR2(255),
    addfld15                   VARCHAR2(255),
    addfld16                   VARCHAR2(255),
    addfld17                   VARCHAR2(255),
    addfld18                   VARCHAR2(255),
    addfld19                   VARCHAR2(255),
    addfld2                    VARCHAR2(255),
    addfld20                   VARCHAR2(255),
    addfld3                    VARCHAR2(255),
    addfld4                    VARCHAR2(255),
    addfld5                    VARCHAR2(255),
    addfld6                    VARCHAR2(255),
    addfld7                    VARCHAR2(255),
    addfld8                    VARCHAR2(255),
    addfld9                    VARCHAR2(255),
    address                    VARCHAR2(255),
    autotableno                NUMBER(10),
    birthdate                  DATE,
    birthplace                 VARCHAR2(255),
    blockedcount               NUMBER(10),
    canconfirmrequests         NUMBER(10),
    can_delete_physically      NUMBER(10),
    comments                   VARCHAR2(255),
    constantaccess             NUMBER(10),
    corp_code                  VARCHAR2(255),
    createdate                 DATE,
    create_date                DATE,
    depid                      NUMBER(10),
    docissuedate               DATE,
    docissueorganid            NUMBER(10),
    docno                      VARCHAR2(255),
    docser                     VARCHAR2(255),
    doctypeid                  NUMBER(10),
    firstname                  VARCHAR2(255),
    imay_give_direction        NUMBER(10),
    is_deleted                 NUMBER(10),
    is_person_agreement_exists NUMBER(10),
    is_photo_was_change        NUMBER(10),
    name                       VARCHAR2(255),
    oldid                      NUMBER(10),
    operation_mode             NUMBER(10),
    operno                     NUMBER(10),
    oper_host                  VARCHAR2(255),
    oper_ip_address            VARCHAR2(255),
    owner_uid                  RAW(16),
    personcatid                NUMBER(10),
    personid                   NUMBER(10),
    person_agreement_date      DATE,
    person_uid                 RAW(16),
    phone                      VARCHAR2(255),
    photo                      BLOB,
    postid                     NUMBER(10),
    priority                   NUMBER(10),
    rec_version                NUMBER(10),
    secondname                 VARCHAR2(255),
    sex                        NUMBER(10),
    sitizenshipid              NUMBER(10),
    tableno                    VARCHAR2(255),
    up_firstname               VARCHAR2(255),
    up_name                    VARCHAR2(255),
    up_secondname              VARCHAR2(255),
    up_tableno                 VARCHAR2(255),
    version                    NUMBER(10),
    version_bio                NUMBER(10),
    version_photo              NUMBER(10),
    ver_startdate              DATE
);

CREATE TABLE personfname (
    fldname     VARCHAR2(255),
    fldrequired NUMBER(10),
    fldstrid    VARCHAR2(255),
    fldtype     NUMBER(10),
    id          NUMBER(10),
    itype       NUMBER(10),
    pos         NUMBER(10),
    usefield    NUMBER(10)
);

CREATE TABLE person_history (
    addfld1             VARCHAR2(255),
    addfld10            VARCHAR2(255),
    addfld11            VARCHAR2(255),
    addfld12            VARCHAR2(255),
    addfld13            VARCHAR2(255),
    addfld14            VARCHAR2(255),
    addfld15            VARCHAR2(255),
    addfld16            VARCHAR2(255),
    addfld17            VARCHAR2(255),
    addfld18            VARCHAR2(255),
    addfld19            VARCHAR2(255),
    addfld2             VARCHAR2(255),
    addfld20            VARCHAR2(255),
    addfld3             VARCHAR2(255),
    addfld4             VARCHAR2(255),
    addfld5             VARCHAR2(255),
    addfld6             VARCHAR2(255),
    addfld7             VARCHAR2(255),
    addfld8             VARCHAR2(255),
    addfld9             VARCHAR2(255),
    address             VARCHAR2(255),
    birthdate           DATE,
    birthplace          VARCHAR2(255),
    comments            VARCHAR2(255),
    constantaccess      NUMBER(10),
    create_date         DATE,
    depid               NUMBER(10),
    docissuedate        DATE,
    docissueorganid     NUMBER(10),
    docno               VARCHAR2(255),
    docser              VARCHAR2(255),
    doctypeid           NUMBER(10),
    firstname           VARCHAR2(255),
    is_photo_was_change NUMBER(10),
    name                VARCHAR2(255),
    operation_mode      NUMBER(10),
    operno              NUMBER(10),
    opertype            NUMBER(10),
    oper_ip_address     VARCHAR2(255),
    personcatid         NUMBER(10),
    personid            NUMBER(10),
    phone               VARCHAR2(255),
    photo               BLOB,
    postid              NUMBER(10),
    rec_version         NUMBER(10),
    secondname          VARCHAR2(255),
    sex                 NUMBER(10),
    sitizenshipid       NUMBER(10),
    tableno             VARCHAR2(255),
    ver_enddate         DATE,
    ver_startdate       DATE
);

CREATE TABLE priors (
    backcolor   NUMBER(10),
    fontcolor   NUMBER(10),
    id          NUMBER(10),
    issystem    NUMBER(10),
    messagetype NUMBER(10),
    name        VARCHAR2(255),
    priority    NUMBER(10),
    soundrepeat NUMBER(10)
);

CREATE TABLE profile (
    prf_description    VARCHAR2(255),
    prf_id             NUMBER(10),
    prf_name           VARCHAR2(255),
    prf_predifined     NUMBER(10),
    prf_profiletype    NUMBER(10),
    prf_specificparams CLOB
);

CREATE TABLE profile_devices (
    pd_params CLOB,
    pd_profid NUMBER(10),
    pd_sdn    NUMBER(10),
    pd_typeid NUMBER(10)
);

CREATE TABLE profile_devtypes (
    pdt_devtype NUMBER(10),
    pdt_params  CLOB,
    pdt_profid  NUMBER(10),
    pdt_typeid  NUMBER(10)
);

CREATE TABLE profile_pass (
    ps_checktype NUMBER(10),
    ps_passid    NUMBER(10),
    ps_profid    NUMBER(10),
    ps_typeid    NUMBER(10)
);

CREATE TABLE profile_permissions (
    has_atdpro_login NUMBER(10),
    has_bpers_login  NUMBER(10),
    has_iks_login    NUMBER(10),
    has_local_login  NUMBER(10),
    has_replb2_login NUMBER(10),
    has_web_login    NUMBER(10),
    privlevel        NUMBER(10),
    profileid        NUMBER(10)
);

CREATE TABLE profile_type (
    is_not_null          NUMBER(10),
    pt_driverid          NUMBER(10),
    pt_driverinternal_id NUMBER(10),
    pt_id                NUMBER(10),
    pt_name              VARCHAR2(255),
    pt_pass_link_type    NUMBER(10)
);

CREATE TABLE rpb_branches (
    branch_id      NUMBER(10),
    branch_uid     RAW(16),
    is_pass_target NUMBER(10),
    name           VARCHAR2(255),
    owner_uid      RAW(16),
    version        NUMBER(10)
);

CREATE TABLE rpb_branch_changes (
    apply_result      CLOB,
    branch_change_id  NUMBER(10),
    branch_entity_id  NUMBER(10),
    change_target     NUMBER(10),
    change_type       NUMBER(10),
    create_time       DATE,
    entity_uid        RAW(16),
    state             NUMBER(10),
    state_change_time DATE
);

CREATE TABLE rpb_center_changes (
    apply_result       CLOB,
    center_change_id   NUMBER(19),
    center_time        DATE,
    change_target      NUMBER(10),
    change_type        NUMBER(10),
    entity_uid         RAW(16),
    source_branch_time DATE,
    source_branch_uid  RAW(16),
    state              NUMBER(10),
    state_change_time  DATE
);

CREATE TABLE rpb_def_conflict_resolve_rules (
    change_target      NUMBER(10),
    conflict_direction NUMBER(10),
    conflict_type      NUMBER(10),
    resolve_rule       NUMBER(10)
);

CREATE TABLE rpb_global_access_levels (
    global_access_level_id        NUMBER(10),
    global_access_level_uid       RAW(16),
    linked_branch_access_level_id NUMBER(10),
    name                          VARCHAR2(255),
    version                       NUMBER(10)
);

CREATE TABLE rpb_history (
    change_source_name VARCHAR2(255),
    change_source_uid  RAW(16),
    change_time        DATE,
    change_type        NUMBER(10),
    comments           CLOB,
    direction          NUMBER(10),
    entity_description CLOB,
    entity_type        NUMBER(10),
    entity_uid         RAW(16),
    id                 NUMBER(10)
);

CREATE TABLE rpb_organization_node_targets (
    organization_node_id NUMBER(10),
    target_branch_id     NUMBER(10)
);

CREATE TABLE rpb_org_node_global_acc_levels (
    global_access_level_id NUMBER(10),
    organization_node_id   NUMBER(10)
);

CREATE TABLE rpb_parameters (
    parameter_id NUMBER(10),
    value_int    NUMBER(10),
    value_long   NUMBER(19),
    value_string VARCHAR2(255)
);

CREATE TABLE rpb_pass_global_access_levels (
    global_access_level_id NUMBER(10),
    pass_id                NUMBER(10),
    set_by_user            NUMBER(10)
);

CREATE TABLE rpb_pass_targets (
    pass_id          NUMBER(10),
    target_branch_id NUMBER(10)
);

CREATE TABLE rpc_added_replication_infos (
    branch_entity_id NUMBER(10),
    branch_uid       RAW(16),
    entity_type      NUMBER(10),
    entity_uid       RAW(16)
);

CREATE TABLE rpc_branches (
    branch_uid         RAW(16),
    is_deleted         NUMBER(10),
    last_change_source RAW(16),
    last_change_time   DATE,
    name               VARCHAR2(255),
    owner_uid          RAW(16),
    version            NUMBER(10)
);

CREATE TABLE rpc_cards (
    abbreviation         VARCHAR2(255),
    card_uid             RAW(16),
    code                 NUMBER(19),
    create_date          DATE,
    domain               NUMBER(10),
    identifier_type_id   NUMBER(10),
    is_deleted           NUMBER(10),
    last_change_source   RAW(16),
    last_change_time     DATE,
    mifare_serial_number VARCHAR2(255),
    mifare_status        NUMBER(10),
    owner_uid            RAW(16),
    return_date          DATE,
    serial_number        VARCHAR2(255),
    status               NUMBER(10),
    use_programmed_code  NUMBER(10),
    version              NUMBER(10),
    was_issued           NUMBER(10)
);

CREATE TABLE rpc_changes (
    apply_result       CLOB,
    branch_change_id   NUMBER(10),
    branch_create_time DATE,
    branch_uid         RAW(16),
    center_change_id   NUMBER(19),
    center_create_time DATE,
    change_type        NUMBER(10),
    entity_type        NUMBER(10),
    entity_uid         RAW(16)
);

CREATE TABLE rpc_change_targets (
    apply_result      CLOB,
    apply_time        DATE,
    center_change_id  NUMBER(19),
    status            NUMBER(10),
    target_branch_uid RAW(16)
);

CREATE TABLE rpc_dictionary_values (
    dictionary_id        NUMBER(10),
    dictionary_value_uid RAW(16),
    is_deleted           NUMBER(10),
    last_change_source   RAW(16),
    last_change_time     DATE,
    value                VARCHAR2(255),
    version              NUMBER(10)
);

CREATE TABLE rpc_global_access_levels (
    global_access_level_uid RAW(16),
    is_deleted              NUMBER(10),
    last_change_source      RAW(16),
    last_change_time        DATE,
    name                    VARCHAR2(255),
    version                 NUMBER(10)
);

CREATE TABLE rpc_history (
    change_source_name VARCHAR2(255),
    change_source_uid  RAW(16),
    change_time        DATE,
    change_type        NUMBER(10),
    comments           CLOB,
    entity_description CLOB,
    entity_type        NUMBER(10),
    entity_uid         RAW(16),
    id                 NUMBER(19)
);

CREATE TABLE rpc_organization_nodes (
    is_deleted            NUMBER(10),
    kind                  NUMBER(10),
    last_change_source    RAW(16),
    last_change_time      DATE,
    name                  VARCHAR2(255),
    organization_node_uid RAW(16),
    owner_uid             RAW(16),
    parent_node_uid       RAW(16),
    version               NUMBER(10)
);

CREATE TABLE rpc_passes (
    alter_date                    DATE,
    block_date                    DATE,
    block_reason_uid              RAW(16),
    card_uid                      RAW(16),
    comments                      VARCHAR2(255),
    create_date                   DATE,
    end_date                      DATE,
    form_id_uid                   RAW(16),
    global_access_level_uid       RAW(16),
    is_deleted                    NUMBER(10),
    kind_uid                      RAW(16),
    last_change_properties_source RAW(16),
    last_change_properties_time   DATE,
    last_change_source            RAW(16),
    last_change_time              DATE,
    no_anti_passback              NUMBER(10),
    owner_uid                     RAW(16),
    pass_uid                      RAW(16),
    person_uid                    RAW(16),
    return_date                   DATE,
    return_reason_uid             RAW(16),
    start_date                    DATE,
    status                        NUMBER(10),
    type                          NUMBER(10),
    unblock_date                  DATE,
    version                       NUMBER(10),
    version_properties            NUMBER(10),
    visit_goal_uid                RAW(16)
);

CREATE TABLE rpc_pass_targets (
    pass_uid          RAW(16),
    target_branch_uid RAW(16)
);

CREATE TABLE rpc_persons (
    additional_field_1         VARCHAR2(255),
    additional_field_10        VARCHAR2(255),
    additional_field_11        VARCHAR2(255),
    additional_field_12        VARCHAR2(255),
    additional_field_13        VARCHAR2(255),
    additional_field_14        VARCHAR2(255),
    additional_field_15        VARCHAR2(255),
    additional_field_16        VARCHAR2(255),
    additional_field_17        VARCHAR2(255),
    additional_field_18        VARCHAR2(255),
    additional_field_19        VARCHAR2(255),
    additional_field_2         VARCHAR2(255),
    additional_field_20        VARCHAR2(255),
    additional_field_3         VARCHAR2(255),
    additional_field_4         VARCHAR2(255),
    additional_field_5         VARCHAR2(255),
    additional_field_6         VARCHAR2(255),
    additional_field_7         VARCHAR2(255),
    additional_field_8         VARCHAR2(255),
    additional_field_9         VARCHAR2(255),
    additional_phone           VARCHAR2(255),
    address                    VARCHAR2(255),
    birth_date                 DATE,
    birth_place                VARCHAR2(255),
    blocked_count              NUMBER(10),
    category_uid               RAW(16),
    citizenship_uid            RAW(16),
    comments                   VARCHAR2(255),
    corp_code                  VARCHAR2(255),
    create_date                DATE,
    document_issue_date        DATE,
    document_issue_organ_uid   RAW(16),
    document_number            VARCHAR2(255),
    document_series            VARCHAR2(255),
    document_type_uid          RAW(16),
    email                      VARCHAR2(255),
    first_name                 VARCHAR2(255),
    is_deleted                 NUMBER(10),
    is_person_agreement_exists NUMBER(10),
    last_change_source         RAW(16),
    last_change_time           DATE,
    name                       VARCHAR2(255),
    organization_node_uid      RAW(16),
    owner_uid                  RAW(16),
    person_agreement_date      DATE,
    person_uid                 RAW(16),
    phone                      VARCHAR2(255),
    post_uid                   RAW(16),
    priority                   NUMBER(10),
    second_name                VARCHAR2(255),
    sex                        NUMBER(10),
    table_no                   VARCHAR2(255),
    version                    NUMBER(10)
);

CREATE TABLE rpc_person_bio (
    last_change_source RAW(16),
    last_change_time   DATE,
    person_uid         RAW(16),
    version            NUMBER(10)
);

CREATE TABLE rpc_person_bio_entries (
    comments   VARCHAR2(255),
    index_id   NUMBER(10),
    is_duress  NUMBER(10),
    person_uid RAW(16),
    template   BLOB
);

CREATE TABLE rpc_person_photos (
    last_change_source RAW(16),
    last_change_time   DATE,
    person_uid         RAW(16),
    photo              BLOB,
    version            NUMBER(10)
);

CREATE TABLE rpt (
    addfields            NUMBER(10),
    computers            NUMBER(10),
    criteria             NUMBER(10),
    datetime1            DATE,
    datetime2            DATE,
    defaultrpt           NUMBER(10),
    description          VARCHAR2(255),
    events               NUMBER(10),
    fixedperiod          NUMBER(10),
    group_id             NUMBER(10),
    is_critery_computers NUMBER(10),
    is_critery_objevents NUMBER(10),
    is_critery_personal  NUMBER(10),
    is_critery_users     NUMBER(10),
    is_mtfilter_cards    NUMBER(10),
    is_mtfilter_fault    NUMBER(10),
    is_mtfilter_normal   NUMBER(10),
    is_mtfilter_trouble  NUMBER(10),
    mtfilter_passtype    NUMBER(10),
    mtfilter_perstype    NUMBER(10),
    objects              NUMBER(10),
    parent_id            NUMBER(10),
    period_id            NUMBER(10),
    personal             NUMBER(10),
    preset_id            NUMBER(10),
    preview              NUMBER(10),
    privlevel            NUMBER(10),
    rpt_id               NUMBER(10),
    rpt_name             VARCHAR2(255),
    screenshot           BLOB,
    sort_name            VARCHAR2(255),
    tablefilter          BLOB,
    tableview            NUMBER(10),
    template_id          NUMBER(10),
    users                NUMBER(10)
);

CREATE TABLE rptcaptions (
    caption       VARCHAR2(255),
    caption_id    NUMBER(10),
    fieldkind     VARCHAR2(255),
    fieldtype     VARCHAR2(255),
    objectname    VARCHAR2(255),
    objecttype    NUMBER(10),
    subobjectname VARCHAR2(255)
);

CREATE TABLE rptcolumns (
    fieldname VARCHAR2(255),
    orderno   NUMBER(10),
    rpt_id    NUMBER(10),
    width     NUMBER(10)
);

CREATE TABLE rptcommon (
    fromaddress         VARCHAR2(255),
    fromname            VARCHAR2(255),
    is_set_rownum_limit NUMBER(10),
    login               VARCHAR2(255),
    mailexport          NUMBER(10),
    organization        VARCHAR2(255),
    orgdescr            VARCHAR2(255),
    orgid               NUMBER(10),
    orglogo             BLOB,
    orgname             VARCHAR2(255),
    orgtype             VARCHAR2(255),
    orgwebsite          VARCHAR2(255),
    passwrd             VARCHAR2(255),
    replacehelo         NUMBER(10),
    rownum_limit        NUMBER(10),
    signature           VARCHAR2(255),
    smtphost            VARCHAR2(255),
    smtpport            NUMBER(10),
    taskfilename        VARCHAR2(255),
    taskfilepath        VARCHAR2(255),
    userfilename        VARCHAR2(255),
    userfilepath        VARCHAR2(255)
);

CREATE TABLE rptcomputers2 (
    itype  NUMBER(10),
    rpt_id NUMBER(10),
    wsid   NUMBER(10)
);

CREATE TABLE rptdateunits (
    unit_id   NUMBER(10),
    unit_name VARCHAR2(255)
);

CREATE TABLE rptdep2 (
    depid  NUMBER(10),
    itype  NUMBER(10),
    rpt_id NUMBER(10)
);

CREATE TABLE rptevents2 (
    deviceportno      NUMBER(10),
    devicetype        NUMBER(10),
    driverno          NUMBER(10),
    driver_mask       NUMBER(10),
    messagecode       NUMBER(10),
    messagetype       NUMBER(10),
    msgtypesid        NUMBER(10),
    nvc_id_for_events VARCHAR2(255),
    priority          NUMBER(10),
    rpt_id            NUMBER(10),
    sdn               NUMBER(10)
);

CREATE TABLE rptforms (
    form_id   NUMBER(10),
    form_name VARCHAR2(255),
    form_data BLOB
);

CREATE TABLE rptgroups (
    group_id   NUMBER(10),
    group_name VARCHAR2(255)
);

CREATE TABLE rptobjects2 (
    rpt_id NUMBER(10),
    objid  NUMBER(10),
    itype  NUMBER(10)
);

CREATE TABLE rptperiods (
    period_id   NUMBER(10),
    period_name VARCHAR2(255),
    unit_id     NUMBER(10),
    unit_count  NUMBER(10)
);

CREATE TABLE rptpersonal2 (
    rpt_id   NUMBER(10),
    personid NUMBER(10),
    itype    NUMBER(10)
);

CREATE TABLE rptsort (
    sort_name VARCHAR2(255),
    fieldname VARCHAR2(255),
    orderno   NUMBER(10)
);

CREATE TABLE rpttasks (
    compname           VARCHAR2(255),
    comp_ip            VARCHAR2(255),
    exportmail         BLOB,
    form_id            NUMBER(10),
    is_history         NUMBER(10),
    is_mail            NUMBER(10),
    mail_from          VARCHAR2(255),
    mail_from_password VARCHAR2(255),
    mail_msg_body      VARCHAR2(255),
    mail_smtp_host     VARCHAR2(255),
    out_format         NUMBER(10),
    out_name           VARCHAR2(255),
    out_path           VARCHAR2(255),
    rpt_id             NUMBER(10),
    task_account       VARCHAR2(255),
    task_id            NUMBER(10),
    task_name          VARCHAR2(255),
    task_password      VARCHAR2(255)
);

CREATE TABLE rpttasks_accepts (
    mailto  VARCHAR2(255),
    task_id NUMBER(10)
);

CREATE TABLE rpttemplates (
    screenshot  BLOB,
    "sql"       VARCHAR2(255),
    sqlempty    VARCHAR2(255),
    template    BLOB,
    template_id NUMBER(10),
    viewalias   VARCHAR2(255),
    viewname    VARCHAR2(255)
);

CREATE TABLE rptusers2 (
    itype   NUMBER(10),
    rpt_id  NUMBER(10),
    user_id NUMBER(10)
);

CREATE TABLE rp_reports (
    filename          VARCHAR2(255),
    parent_id         NUMBER(10),
    report_name       VARCHAR2(255),
    rp_report_id      NUMBER(10),
    rp_report_type_id NUMBER(10),
    show_ctrlarea     NUMBER(10),
    show_date_day     NUMBER(10),
    show_date_month   NUMBER(10),
    show_date_period  NUMBER(10),
    show_dep          NUMBER(10),
    show_person       NUMBER(10),
    show_smena        NUMBER(10),
    show_sv_type      NUMBER(10),
    show_time         NUMBER(10),
    subsystem_id      NUMBER(10)
);

CREATE TABLE rp_report_periods (
    date_created        DATE,
    dbegin              DATE,
    dend                DATE,
    operno              NUMBER(10),
    report_period_name  VARCHAR2(255),
    report_status       NUMBER(10),
    rp_report_period_id NUMBER(10)
);

CREATE TABLE rp_report_periods_orgdep (
    orgdepid            NUMBER(10),
    rp_report_period_id NUMBER(10)
);

CREATE TABLE scaction (
    actioncode          NUMBER(10),
    actionname          VARCHAR2(255),
    actionno            NUMBER(10),
    devtype             NUMBER(10),
    driverno            NUMBER(10),
    executeinmainthread NUMBER(10),
    executeonserver     NUMBER(10),
    imageindex          NUMBER(10),
    isscaction          NUMBER(10),
    maxparamvalue       NUMBER(10),
    minparamvalue       NUMBER(10),
    paramname           VARCHAR2(255),
    paramtype           NUMBER(10)
);

CREATE TABLE sccont (
    actionno    NUMBER(10),
    execno      NUMBER(10),
    paramvalue  VARCHAR2(255),
    sccontid    NUMBER(10),
    scno        NUMBER(10),
    subdeviceno NUMBER(10)
);

CREATE TABLE screstrictprofiles (
    profileid NUMBER(10),
    scno      NUMBER(10)
);

CREATE TABLE script_trigger (
    scno         NUMBER(10),
    trigger_id   NUMBER(10),
    trigger_type NUMBER(10)
);

CREATE TABLE sourcedev (
    name          VARCHAR2(255),
    serv_id       VARCHAR2(255),
    sourcedevid   NUMBER(20,4),
    subdevicetype NUMBER(20,4)
);

CREATE TABLE subdevgroup_content (
    groupid     NUMBER(10),
    grouptypeid NUMBER(10),
    memberid    NUMBER(10)
);

CREATE TABLE subdevgroup_type (
    driverno            NUMBER(10),
    grouptypecode       NUMBER(10),
    grouptypeid         NUMBER(10),
    grouptypename       VARCHAR2(255),
    grouptypenameplural VARCHAR2(255)
);

CREATE TABLE subdevid (
    address            NUMBER(10),
    create_date        DATE,
    deviceno           NUMBER(10),
    driver_mask        NUMBER(10),
    isactive           NUMBER(10),
    operation_mode     NUMBER(10),
    operno             NUMBER(10),
    oper_ip_address    VARCHAR2(255),
    parentid           NUMBER(10),
    persistent_state   BLOB,
    rec_version        NUMBER(10),
    sdn                NUMBER(10),
    specificparams_new BLOB,
    subdevicename      VARCHAR2(255),
    subdevicetype      NUMBER(10),
    ver_startdate      DATE,
    visible            NUMBER(10)
);

CREATE TABLE subdevid_history (
    create_date     DATE,
    deviceno        NUMBER(10),
    driver_mask     NUMBER(10),
    isactive        NUMBER(10),
    operation_mode  NUMBER(10),
    operno          NUMBER(10),
    opertype        NUMBER(10),
    oper_ip_address VARCHAR2(255),
    parentid        NUMBER(10),
    rec_version     NUMBER(10),
    sdn             NUMBER(10),
    subdevicename   VARCHAR2(255),
    subdevicetype   NUMBER(10),
    ver_enddate     DATE,
    ver_startdate   DATE
);

CREATE TABLE subdevid_permissions (
    actioncode NUMBER(10),
    profileid  NUMBER(10),
    sdn        NUMBER(10)
);

CREATE TABLE timetable (
    is_enabled         NUMBER(10),
    start_datetime     DATE,
    timetable_id       NUMBER(10),
    timetable_type     NUMBER(10),
    use_holidays       NUMBER(10),
    use_shortened_days NUMBER(10)
);

CREATE TABLE timetable_trigger (
    timetable_id NUMBER(10),
    trigger_id   NUMBER(10)
);

CREATE TABLE time_blocks (
    blockname    VARCHAR2(255),
    blockno      NUMBER(10),
    elsnotusehol NUMBER(10),
    enddate      DATE,
    parentid     NUMBER(10),
    period       NUMBER(10),
    startdate    DATE
);

CREATE TABLE time_zones (
    blockno   NUMBER(10),
    day10     NUMBER(10),
    day11     NUMBER(10),
    day12     NUMBER(10),
    day13     NUMBER(10),
    day14     NUMBER(10),
    day15     NUMBER(10),
    day16     NUMBER(10),
    day17     NUMBER(10),
    day18     NUMBER(10),
    day19     NUMBER(10),
    day20     NUMBER(10),
    day21     NUMBER(10),
    day22     NUMBER(10),
    day23     NUMBER(10),
    day24     NUMBER(10),
    day25     NUMBER(10),
    day26     NUMBER(10),
    day27     NUMBER(10),
    day28     NUMBER(10),
    day29     NUMBER(10),
    day30     NUMBER(10),
    day31     NUMBER(10),
    day8      NUMBER(10),
    day9      NUMBER(10),
    endtime   DATE,
    friday    NUMBER(10),
    holiday   NUMBER(10),
    holiday2  NUMBER(10),
    monday    NUMBER(10),
    saturday  NUMBER(10),
    starttime DATE,
    sunday    NUMBER(10),
    teusday   NUMBER(10),
    thirsday  NUMBER(10),
    wednesday NUMBER(10),
    zonename  VARCHAR2(255),
    zoneno    NUMBER(10)
);

CREATE TABLE tmzones_devices (
    blockno  NUMBER(10),
    deviceid NUMBER(10)
);

CREATE TABLE user_actions (
    id   NUMBER(10),
    name VARCHAR2(255)
);

CREATE TABLE user_prot (
    adatetime      DATE,
    gid            NUMBER(10),
    machine_ip     VARCHAR2(255),
    operno         NUMBER(10),
    param1         VARCHAR2(255),
    param2         VARCHAR2(255),
    param3         VARCHAR2(255),
    user_action_id NUMBER(10)
);

CREATE TABLE ut_attendance (
    adatetime            DATE,
    cardid               NUMBER(10),
    comments             VARCHAR2(255),
    ctrlareid            NUMBER(10),
    id                   NUMBER(10),
    inserted_from_atdpro NUMBER(10),
    is_entrance          NUMBER(10),
    personid             NUMBER(10)
);

CREATE TABLE ut_card (
    cardid       NUMBER(10),
    createdate   DATE,
    fullcardcode VARCHAR2(255),
    personid     NUMBER(10),
    returndate   DATE
);

CREATE TABLE ut_dep_roles (
    depid      NUMBER(10),
    ut_role_id NUMBER(10)
);

CREATE TABLE ut_doctype (
    nvcname      VARCHAR2(255),
    ut_doctypeid NUMBER(10)
);

CREATE TABLE ut_documents (
    dtdocdate                DATE,
    itype                    NUMBER(10),
    nvcdocnum                VARCHAR2(255),
    personid                 NUMBER(10),
    ut_doctypeid             NUMBER(10),
    ut_documentid            NUMBER(10),
    ut_foundation_documentid NUMBER(10)
);

CREATE TABLE ut_form_items (
    field_is_off    NUMBER(10),
    hide_or_disable NUMBER(10),
    igroup_num      NUMBER(20,4),
    imageindex      NUMBER(10),
    iorder_num      NUMBER(20,4),
    nvc_comment     VARCHAR2(255),
    nvc_item_name   VARCHAR2(255),
    parentid        NUMBER(20,4),
    ut_app_form_id  NUMBER(20,4),
    ut_form_item_id NUMBER(20,4)
);

CREATE TABLE ut_form_items_roles (
    ut_form_item_id NUMBER(19),
    ut_role_id      NUMBER(19)
);

CREATE TABLE ut_interval_types (
    ut_int_type_id   NUMBER(10),
    ut_int_type_name VARCHAR2(255)
);

CREATE TABLE ut_lines (
    descr         VARCHAR2(255),
    gap           NUMBER(10),
    is_def        NUMBER(10),
    is_def_for    VARCHAR2(255),
    length        NUMBER(10),
    line_name     VARCHAR2(255),
    separate_days NUMBER(10),
    ut_line_id    NUMBER(10)
);

CREATE TABLE ut_lines_dep (
    depid           NUMBER(10),
    ut_lines_dep_id NUMBER(10),
    ut_line_id      NUMBER(10)
);

CREATE TABLE ut_line_items (
    alt_ut_regime_id NUMBER(10),
    date_mark        DATE,
    nday             NUMBER(10),
    "offset"         NUMBER(20,6),
    ut_line_id       NUMBER(10),
    ut_line_item_id  NUMBER(10),
    ut_regime_id     NUMBER(10)
);

CREATE TABLE ut_regimes (
    abr               VARCHAR2(255),
    default_wdt_code  VARCHAR2(255),
    delay_end         VARCHAR2(255),
    delay_start       VARCHAR2(255),
    descr             VARCHAR2(255),
    length_away       VARCHAR2(255),
    length_when_away  VARCHAR2(255),
    "offset"          VARCHAR2(255),
    period_begin_time DATE,
    period_end_time   DATE,
    r                 NUMBER(10),
    read_only         NUMBER(10),
    regime_end        VARCHAR2(255),
    regime_length     VARCHAR2(255),
    regime_name       VARCHAR2(255),
    regime_start      VARCHAR2(255),
    smena             VARCHAR2(255),
    ut_regime_id      NUMBER(10)
);

CREATE TABLE ut_regime_ints (
    dbegin              VARCHAR2(255),
    dend                VARCHAR2(255),
    is_away             NUMBER(10),
    is_late             NUMBER(10),
    is_main_uptime      NUMBER(10),
    is_uptime           NUMBER(10),
    n_int               NUMBER(10),
    ut_interval_type_id NUMBER(10),
    ut_regime_id        NUMBER(10),
    ut_regime_int_id    NUMBER(10)
);

CREATE TABLE ut_reports_roles (
    rp_report_id NUMBER(10),
    ut_role_id   NUMBER(10)
);

CREATE TABLE ut_roles (
    limit_access_dep    NUMBER(10),
    limit_access_rep    NUMBER(10),
    limit_ut_form_items NUMBER(10),
    nvc_comment         VARCHAR2(255),
    nvc_rolename        VARCHAR2(255),
    ut_role_id          NUMBER(10)
);

CREATE TABLE ut_shtat (
    cardid              NUMBER(10),
    dbegin              DATE,
    dend                DATE,
    depid               NUMBER(10),
    fact_date           DATE,
    fact_nday           NUMBER(10),
    mr_id               NUMBER(10),
    "offset"            NUMBER(10),
    param_ctrlarea_list VARCHAR2(255),
    personid            NUMBER(10),
    post_id             NUMBER(10),
    ut_line_id          NUMBER(10),
    ut_shtat_id         NUMBER(10)
);

CREATE TABLE ut_shtat_doorzone (
    doorzoneno  NUMBER(10),
    ut_shtat_id NUMBER(10)
);

CREATE TABLE ut_shtat_transfer_manual (
    depid_new                   NUMBER(10),
    depid_old                   NUMBER(10),
    personid                    NUMBER(10),
    postid_new                  NUMBER(10),
    postid_old                  NUMBER(10),
    sessionid                   NUMBER(10),
    sync_date                   DATE,
    ut_shtat_transfer_manual_id NUMBER(10)
);

CREATE TABLE ut_sync_errors (
    ip_address         VARCHAR2(255),
    nvc_error_comments VARCHAR2(255),
    sessionid          NUMBER(10),
    sync_date          DATE,
    sync_procedure     VARCHAR2(255),
    ut_sync_errors_id  NUMBER(10),
    what_sync          VARCHAR2(255)
);

CREATE TABLE ut_user_roles (
    operno     NUMBER(20,4),
    ut_role_id NUMBER(20,4)
);

CREATE TABLE ut_workdays (
    day1          DATE,
    descr         VARCHAR2(255),
    mr_id         NUMBER(10),
    "offset"      NUMBER(10),
    personid      NUMBER(10),
    smena         VARCHAR2(255),
    ut_regime_id  NUMBER(10),
    ut_workday_id NUMBER(10),
    wdt_code      VARCHAR2(255),
    worked_time   VARCHAR2(255)
);

CREATE TABLE ut_workdays_add (
    datetime_insert          DATE,
    datetime_last_update     DATE,
    day1                     DATE,
    descr                    VARCHAR2(255),
    ev_time                  VARCHAR2(255),
    gap_after                NUMBER(10),
    holiday_time             VARCHAR2(255),
    imanual_time_edit        NUMBER(10),
    is_manual                NUMBER(10),
    mr_id                    NUMBER(10),
    night_time               VARCHAR2(255),
    operno_insert            NUMBER(10),
    operno_last_update       NUMBER(10),
    oper_date                DATE,
    personid                 NUMBER(10),
    smena                    VARCHAR2(255),
    sv1_time                 VARCHAR2(255),
    sv2_time                 VARCHAR2(255),
    time_to_add              VARCHAR2(255),
    ut_direction_documentid  NUMBER(10),
    ut_foundation_documentid NUMBER(10),
    ut_regime_id             NUMBER(10),
    ut_wd_add_id             NUMBER(10),
    wdt_code                 VARCHAR2(255),
    worked_time              VARCHAR2(255)
);

CREATE TABLE ut_workday_types (
    color                  NUMBER(10),
    docum_name             VARCHAR2(255),
    ev_time_def            VARCHAR2(255),
    holiday_time_def       VARCHAR2(255),
    imust_exists_direction NUMBER(10),
    night_time_def         VARCHAR2(255),
    pay_account            VARCHAR2(255),
    pay_code               VARCHAR2(255),
    sv1_time_def           VARCHAR2(255),
    sv2_time_def           VARCHAR2(255),
    time_to_add_def        VARCHAR2(255),
    ut_wdt_id              VARCHAR2(255),
    wdt_abr                VARCHAR2(255),
    wdt_code               VARCHAR2(255),
    wdt_name               VARCHAR2(255),
    wdt_required           NUMBER(10),
    wdt_type               NUMBER(10)
);

CREATE TABLE week_timetable (
    days_flags   NUMBER(10),
    timetable_id NUMBER(10)
);

CREATE TABLE ws (
    wsid   NUMBER(20,4),
    wsname VARCHAR2(255)
);

-- Sequences read with nextval.
CREATE SEQUENCE gacclname;
CREATE SEQUENCE gcard;
CREATE SEQUENCE gdictvals;
CREATE SEQUENCE gen_cpass_id;
CREATE SEQUENCE gperson;
CREATE SEQUENCE sq_alarm_reason;
CREATE SEQUENCE sq_cars;
CREATE SEQUENCE sq_devices;
CREATE SEQUENCE sq_net;
CREATE SEQUENCE sq_opers;
CREATE SEQUENCE sq_pass;
CREATE SEQUENCE sq_subdevid;
CREATE SEQUENCE sq_ut_interval_types;

-- Sequences looked up in USER_SEQUENCES (Converters/ServiceSequenceValues.cs).
CREATE SEQUENCE gtableno;
CREATE SEQUENCE sq_cardacc_curvalue;
CREATE SEQUENCE sq_pass_num_car_pass;
CREATE SEQUENCE sq_pass_num_const;
CREATE SEQUENCE sq_pass_num_mat_values_pass;
CREATE SEQUENCE sq_pass_num_once;
CREATE SEQUENCE sq_pass_num_temp;
CREATE SEQUENCE sq_script_next_id;

-- Oracle's LAST_NUMBER is the next number not yet cached, as MariaDB's next_not_cached_value.
CREATE VIEW user_sequences AS
    SELECT 'GTABLENO' AS sequence_name, next_not_cached_value AS last_number FROM gtableno
    UNION ALL SELECT 'SQ_CARDACC_CURVALUE', next_not_cached_value FROM sq_cardacc_curvalue
    UNION ALL SELECT 'SQ_PASS_NUM_CAR_PASS', next_not_cached_value FROM sq_pass_num_car_pass
    UNION ALL SELECT 'SQ_PASS_NUM_CONST', next_not_cached_value FROM sq_pass_num_const
    UNION ALL SELECT 'SQ_PASS_NUM_MAT_VALUES_PASS', next_not_cached_value FROM sq_pass_num_mat_values_pass
    UNION ALL SELECT 'SQ_PASS_NUM_ONCE', next_not_cached_value FROM sq_pass_num_once
    UNION ALL SELECT 'SQ_PASS_NUM_TEMP', next_not_cached_value FROM sq_pass_num_temp
    UNION ALL SELECT 'SQ_SCRIPT_NEXT_ID', next_not_cached_value FROM sq_script_next_id;

-- The version Exporter.RequiredDatabaseVersion asks for, under the product name of its query.
INSERT INTO db_history (id, productname, updatedate, version) VALUES (1, 'BASTION', SYSDATE, '2.1.9');

-- The flags EntityExportContext reads: audit, branch and center replication all off.
INSERT INTO bconsts (id, const_name, const_value) VALUES (1, 'LOG_HISTORY', '0');
INSERT INTO bconsts (id, const_name, const_value) VALUES (2, 'Replication.IsIn', '0');
INSERT INTO bconsts (id, const_name, const_value) VALUES (3, 'Replication.IsCenterEnabled', '0');
