-- Tabelas da base operacional (CynoTro) com as colunas que o programa le.
create table prova (
    provaid int not null primary key,
    nome nvarchar(100) not null,
    gmt int not null
);

create table etapa (
    etapaid int not null primary key,
    provaid int not null,
    nome nvarchar(100) not null,
    inicio datetime not null,
    fim datetime not null
);

create table RotaMain (
    provaid int not null,
    etapaid int not null,
    posicaoid int not null,
    longitude float not null,
    latitude float not null
);

create table marco (
    provaid int not null,
    etapaid int not null,
    longitude float not null,
    latitude float not null,
    label nvarchar(100) not null,
    grupoimagemid int not null,
    zonaexcepcao bit not null
);

create table pessoa (
    pessoaid int not null primary key,
    nome nvarchar(100) not null
);

create table participacaoProva (
    provaid int not null,
    veiculoid int not null,
    pilotoid int null,
    estadoparticipacaoID int not null
);

create table rotasms (
    ID int not null primary key,
    VeiculoID int not null,
    ProvaID int not null,
    SafetyBoxID int not null,
    EtapaID int not null,
    data datetime not null,
    latitude float not null,
    longitude float not null,
    velocidade int not null,
    rumo int not null,
    altitude float not null,
    satelites int not null,
    inputs int not null,
    outputs int not null,
    custominput_1 int null,
    custominput_2 int null,
    RazaoSMSID int null
);
